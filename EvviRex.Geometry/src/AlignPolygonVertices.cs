/*
 * Makes two polygons share vertices where their outlines cross, by splitting edges in place.
 * Perform stores both polygons in fields and resets a split counter. CheckEdges then tests every
 * edge of one polygon against every edge of the other, and CheckEdgeSplitNeeded inserts an
 * interpolated vertex into each edge that a crossing cuts away from its corners. Only when no
 * split was made and fixPolyInside is set does CheckFixInside test whether the first vertex of one
 * polygon lies outside the other. If so, it adds vertices from the inner polygon's topmost and
 * bottommost vertices to points just past the outer polygon's nearest edge lines, then runs
 * Perform once more. All state lives in instance fields, so two Perform calls on one instance
 * overwrite each other's polygons and counter.
 */
using System;
using System.Linq;

namespace EvviRex.Geometry
{
    public class AlignPolygonVertices
    {
        private Polygon _polygonA;
        private Polygon _polygonB;
        /// <summary>
        /// Number of edge splits made in the current Perform call. CheckEdges stops once it passes
        /// its cap, and CheckFixInside runs only while it is still zero.
        /// </summary>
        private int _count;
        /// <summary>
        /// Scale applied to the offset from an inner vertex to an outer edge line, so the new point
        /// lands 10% beyond that line: an offset of (0, 5) becomes (0, 5.5).
        /// </summary>
        private const double FAR_FACTOR = 1.1;

        public void Perform(Polygon polA, Polygon polB, bool fixPolyInside = false)
        {
            _polygonA = polA;
            _polygonB = polB;
            // Reset on every call because the fields are reused. A count left from an earlier call
            // would skip the inside fix and lower the remaining room under the split cap.
            _count = 0;

            CheckEdges();

            // The inside fix is tried only when no edge was split at all, that is when the
            // outlines never crossed away from existing corners.
            if (_count == 0 & fixPolyInside)
            {
                CheckFixInside();
            }
        }

        private void CheckEdges()
        {
            // Cap fixed from the starting vertex counts: two quads give (4 + 4) * 5 = 40, and the
            // scan returns as soon as the count goes past 40.
            int maxCount = (_polygonA.NumberOfVertices + _polygonB.NumberOfVertices) * 5;

            // Both loop bounds are re-read on every pass, so any vertices that splits add extend
            // the scan to the new edges. The cap above ends the scan if the splits keep producing
            // more of them.
            for (int index = 0; index < _polygonA.NumberOfVertices; index++)
            {
                Edge edgeA = _polygonA.Edges[index];
                for (int indexJ = 0; indexJ < _polygonB.NumberOfVertices; indexJ++)
                {
                    Edge edgeB = _polygonB.Edges[indexJ];

                    // Check if edge crosses 
                    CheckEdgeSplitNeeded(edgeA, edgeB);
                    if (_count > maxCount)
                        return;
                }
            }
        }

        private void CheckFixInside()
        {
            // Only vertex 0 is tested. If B's first vertex is outside A, A is passed as the outer
            // polygon; otherwise the test is repeated with the roles swapped.
            if (_polygonA.IsInside(_polygonB.GetVertex(0).Coor) == InsidePolygon.Outside)
            {
                FixPolyInside(_polygonA, _polygonB);
                // Perform is re-run with fixPolyInside left at false, so the fix runs at most once
                // per top-level call, and the edges it added are split against the other outline.
                Perform(_polygonA, _polygonB);
            }
            else if (_polygonB.IsInside(_polygonA.GetVertex(0).Coor) == InsidePolygon.Outside)
            {
                FixPolyInside(_polygonB, _polygonA);
                Perform(_polygonA, _polygonB);
            }
        }

        private void CheckEdgeSplitNeeded(Edge edgeA, Edge edgeB)
        {
            // Cheap bounding-box reject before building the line intersection; edges whose boxes
            // don't overlap can't meet.
            if (!edgeA.GetBoundingBox().Overlaps(edgeB.GetBoundingBox()))
                return;

            var intersection = new LineIntersection(edgeA.Line, edgeB.Line);

            // A split is needed only when the crossing lies within both segments, not merely on
            // their extended lines.
            if (intersection.IntersectsOnA && intersection.IntersectsOnB)
            {
                // A crossing at an edge's existing corner already has a vertex there, so that edge
                // is left alone. Each side is judged separately, so one crossing adds zero, one or
                // two vertices and raises _count by as much.
                if (!intersection.IntersectsOnCornerA)
                {
                    Vertex newVertexA = GetIntersectionPoint(edgeA, intersection.Intersection, intersection.IntersectionFactorA);
                    _polygonA.SplitEdge(edgeA, newVertexA);
                    _count++;
                }

                if (!intersection.IntersectsOnCornerB)
                {
                    Vertex newVertexB = GetIntersectionPoint(edgeB, intersection.Intersection, intersection.IntersectionFactorB);
                    _polygonB.SplitEdge(edgeB, newVertexB);
                    _count++;
                }
            }
        }

        private static Vertex GetIntersectionPoint(Edge edge, Vector3D intersection, double intersectionFactor)
        {
            // The position comes from the intersection itself, while the normal and texture
            // coordinate are blended linearly along the edge by its factor. With factor 0.25,
            // start normal (0, 0, 1) and end normal (0, 1, 0), the new normal is (0, 0.25, 0.75).
            var newVertex = new Vertex();
            newVertex.Coor = intersection;
            newVertex.Normal = edge.StartVertex.Normal + intersectionFactor * (edge.EndVertex.Normal - edge.StartVertex.Normal);
            newVertex.TexCoor = edge.StartVertex.TexCoor + intersectionFactor * (edge.EndVertex.TexCoor - edge.StartVertex.TexCoor);
            newVertex.Normal.Type = Vector3D.VectorType.Normal;
            return newVertex;
        }

        // In this case polygon A is BIGGER than polygon B. If this is not the case, switch the roles
        private void FixPolyInside(Polygon outPoly, Polygon inPoly)
        {
            // Top and bottom extremes come from inPoly's bounding box, and a vertex must match one
            // of these Y values exactly to be chosen.
            double maxY = inPoly.GetBoundingBox().Max.Y;
            double minY = inPoly.GetBoundingBox().Min.Y;
            bool splittedTop = false;
            bool splittedBottom = false;

            // Each side stops trying once one of its vertices has been split. The branches are
            // exclusive, so a vertex at maxY whose top split fails is not retried as a bottom
            // vertex. When maxY equals minY, a vertex reaches the bottom branch only after a top
            // split has succeeded.
            for (int i = 0; i < inPoly.NumberOfVertices; i++)
            {
                if (inPoly.GetVertex(i).Coor.Y == maxY && !splittedTop)
                {
                    splittedTop = SplitOnTopVertex(inPoly, outPoly, i);
                }
                else if (inPoly.GetVertex(i).Coor.Y == minY && !splittedBottom)
                {
                    splittedBottom = SplitOnBottomVertex(inPoly, outPoly, i);
                }
            }
        }

        /// <summary>
        /// This function inspects the top most vertices in a polygon, drops normals to the closest edge and places a new vertex there
        /// </summary>
        /// <returns></returns>
        private static bool SplitOnTopVertex(Polygon inPoly, Polygon outPoly, int index)
        {
            var straightUp = new Vector3D(0, 1, 0);

            Vector3D pos = inPoly.GetVertex(index).Coor;
            double minDist = double.MaxValue;
            Vertex newValidVertex = null;

            var otherSideLines = outPoly.Edges.Select(e => e.Line);
            // Picks the nearest outer edge line whose foot point lies above the vertex and for
            // which the point 10% past that foot is outside outPoly.
            foreach (var line in otherSideLines)
            {
                var distance = line.DistanceFromPoint(pos);
                Vector3D delta = line.PointClosestToPoint(pos) - pos;
                var deltaNorm = delta.Normalize();
                // With pos (2, 5) and the nearest line y = 10, delta is (0, 5) and newVertPos is
                // (2, 10.5).
                var newVertPos = pos + FAR_FACTOR * delta;

                if (distance < minDist && (deltaNorm.Dot(straightUp) > 0) && outPoly.IsInside(newVertPos) == InsidePolygon.Outside)
                {
                    if (deltaNorm.Dot(straightUp) > 0.99) // In this case, we need to make some co-linear moving to make sure point is really in outpolygon and not on edge
                    {
                        // Scaling X instead of adding to it moves the point by a millionth of its
                        // own X, so (2, 10.5) becomes (2.000002, 10.5).
                        newVertPos.X = newVertPos.X * 1.000001;
                    }

                    newValidVertex = new Vertex(newVertPos);
                    // minDist changes only for accepted lines, so a closer line that fails the
                    // direction or outside test doesn't block a farther one.
                    minDist = distance;
                }
            }

            if (newValidVertex != null)
            {
                Vertex originalVertex = inPoly.GetVertex(index);
                // Edges[index + 1] is read after the first split, so it indexes the edge list as
                // that split left it. The second split passes the same original Vertex object
                // again, not a copy.
                inPoly.SplitEdge(inPoly.Edges[index], newValidVertex);
                inPoly.SplitEdge(inPoly.Edges[index + 1], originalVertex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function inspects the bottom most vertices in a polygon, drops normals to the closest edge and places a new vertex there
        /// </summary>
        /// <returns></returns> 
        private static bool SplitOnBottomVertex(Polygon inPoly, Polygon outPoly, int index)
        {
            var straightDown = new Vector3D(0, -1, 0);

            Vector3D pos = inPoly.GetVertex(index).Coor;
            double minDist = double.MaxValue;
            Vertex newValidVertex = null;

            var otherSideLines = outPoly.Edges.Select(e => e.Line);
            // Mirrors SplitOnTopVertex with the direction test against (0, -1, 0), so the chosen
            // foot point must lie below the vertex. The nudge, the nearest-line rule and the two
            // splits work the same way.
            foreach (var line in otherSideLines)
            {
                var distance = line.DistanceFromPoint(pos);
                Vector3D delta = line.PointClosestToPoint(pos) - pos;
                var deltaNorm = delta.Normalize();
                var newVertPos = pos + FAR_FACTOR * delta;
                
                if (distance < minDist && (deltaNorm.Dot(straightDown) > 0) && outPoly.IsInside(newVertPos) == InsidePolygon.Outside)
                {
                    if (deltaNorm.Dot(straightDown) > 0.99) // In this case, we need to make some co-linear moving to make sure point is really in outpolygon and not on edge
                    {
                        newVertPos.X = newVertPos.X * 1.000001;
                    }

                    newValidVertex = new Vertex(newVertPos);
                    minDist = distance;
                }
            }

            if (newValidVertex != null)
            {
                Vertex originalVertex = inPoly.GetVertex(index);
                inPoly.SplitEdge(inPoly.Edges[index], newValidVertex);
                inPoly.SplitEdge(inPoly.Edges[index + 1], originalVertex);

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
