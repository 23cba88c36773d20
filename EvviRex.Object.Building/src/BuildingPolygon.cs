/*
 * A building footprint polygon carrying roof and wall settings plus one EdgeProperties entry per
 * edge, holding gable mode and texture mapping preference. The overrides that add, remove, split
 * and flip edges change that list at the matching index so the entry and edge counts stay equal.
 * IsRectangle and IsLShape decide how AutoAssignGabledEdges marks gables and whether
 * ModifyFootprint splits edges for an extra gable. AddGableOffset shifts each gabled run that lies
 * in line with a neighbouring edge sideways by 0.1 so it gets corners of its own. The generator
 * calls the flip, squaring and AddGableOffset in that order.
 */
using EvviRex.Geometry;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace EvviRex.Object.Building
{
    public class BuildingPolygon : Polygon, TexturedBuildingElement
    {
        public BuildingPolygon() { }

        /// <summary>
        /// Copies the geometry through the Polygon constructor; with makePerpendicular set,
        /// near-right angles are snapped straight away.
        /// </summary>
        public BuildingPolygon(Polygon polygon, bool makePerpendicular = false)
            : base(polygon)
        {
            if (makePerpendicular)
            {
                MakeNearPerpendicularAnglesPerpendicular();
            }
        }

        /// <summary>
        /// Tolerance in degrees: a turn counts as a right angle within 3 of 90 or 270, so 88 passes
        /// and 85 does not.
        /// </summary>
        private const double PERPENDICULAR_ANGLE_OFFSET = 3;
        /// <summary>
        /// Used as a 0.1 distance for gable offsets and as a 0.1 minimum fraction in
        /// ExtraGableRectangle.
        /// </summary>
        private const double FOOTPRINT_MOD_OFFSET = 0.1;
        /// <summary>
        /// Dot-product tolerance: a dot above 0.99 counts as parallel, one below -0.99 as opposite.
        /// </summary>
        private const double EPSILON = 0.01;

        [Category("Roof"), Description("The type of roof used on the building polygon.")]
        public RoofType RoofType { get; set; }

        [Category("Roof"), Description("The slope of the roof in degrees.")]
        public double Slope { get; set; } = 30;

        [Category("Roof"), Description("The secondary slope of the roof in degrees.")]
        public double Slope2 { get; set; } = 10;

        [Category("Roof"),
         Description("The distance along the roof in meters after which the secondary slope is applied..")]
        public double Slope2Distance { get; set; } = 2;

        [Category("Roof"), Description("The height of the parapets walls.")]
        public double ParapetsHeight { get; set; } = 1;

        [Category("Roof"), Description("The depth of roof compared to the parapets walls.")]
        public double ParapetsDepth { get; set; } = 1;

        [Category("Roof"), Description("The width (thickness) of the parapets walls.")]
        public double ParapetsWidth { get; set; } = 0.25;

        [Category("Roof"), Description("The type of texture to apply to the parapets walls.")]
        public BuildingTextureType ParapetsWallTextureType { get; set; } = BuildingTextureType.Roof;

        [Category("Roof"), Description("The overhang of the roof in meters.")]
        public double Overhang { get; set; }

        [Category("Wall"), Description("The height of building walls.")]
        public double Height { get; set; } = 3;

        [Category("Wall"), Description("The texture confogiration used for the walls.")]
        public string WallTextureConfiguration { get; set; }

        [Category("Wall"), Description("The group from the texture configuration used for the walls.")]
        public string WallTextureGroup { get; set; } = string.Empty;

        [Category("Wall"), Description("The index of the texture to use for the walls. -1 means a random texture.")]
        public int WallTexturePreferredIndex { get; set; } = -1;

        [Category("Roof"), Description("The texture confogiration used for the roof.")]
        public string RoofTextureConfiguration { get; set; }

        [Category("Roof"), Description("The group from the texture configuration used for the roof.")]
        public string RoofTextureGroup { get; set; } = string.Empty;

        [Category("Roof"), Description("The index of the texture to use for the roof. -1 means a random texture.")]
        public int RoofTexturePreferredIndex { get; set; } = -1;

        /// <summary>
        /// Entry i describes edge i; every override below that changes edges changes this list at
        /// the same index.
        /// </summary>
        private readonly List<EdgeProperties> _edgeProperties = new();

        public override void FlipPolygon()
        {
            base.FlipPolygon();
            // Reversed together with the geometry, keeping the same entries in the opposite order.
            _edgeProperties.Reverse();
        }

        public override void AddVertex(Vertex v)
        {
            base.AddVertex(v);
            // A new vertex adds an edge, so a default entry is appended to keep the counts equal.
            _edgeProperties.Add(new EdgeProperties());
        }

        public override void RemoveEdge(int index)
        {
            base.RemoveEdge(index);
            // Removes the entry at the same index so later entries stay paired with their edges.
            _edgeProperties.RemoveAt(index);
        }

        private void SplitEdge(Edge e, Vector3D splitPosition)
        {
            SplitEdge(e, new Vertex(splitPosition));
        }

        private void SplitEdge(int index, Vector3D splitPosition)
        {
            SplitEdge(GetEdge(index), new Vertex(splitPosition));
        }

        public override void SplitEdge(Edge e, Vertex v)
        {
            // The index is read before the split because base.SplitEdge changes Edges. The new
            // edge's entry, inserted at index + 1, is a clone of the split edge's entry, so both
            // halves keep its gable mode and mapping preference.
            int index = Edges.IndexOf(e);
            base.SplitEdge(e, v);
            _edgeProperties.Insert(index + 1, _edgeProperties[index].Clone());
        }

        public IList<EdgeProperties> GetEdgeProperties()
        {
            // Callers can edit an entry's settings but cannot add or remove entries, which would
            // break the one-entry-per-edge count.
            return _edgeProperties.AsReadOnly();
        }

        public EdgeProperties? GetEdgeProperties(int index)
        {
            // Wraps any integer into range so callers can pass i - 1 or i + 1 at the ends: with 4
            // vertices, -1 % 4 is -1, then 3; 5 gives 1. With no vertices the modulo throws
            // DivideByZeroException.
            index %= NumberOfVertices;
            if (index < 0) index += NumberOfVertices;
            return _edgeProperties[index];
        }

        public EdgeProperties? GetEdgeProperties(Edge edge)
        {
            // Linear search comparing with ==; returns null when the edge is not one of this
            // polygon's.
            for (int i = 0; i < NumberOfVertices; i++)
            {
                if (Edges[i] == edge)
                {
                    return GetEdgeProperties(i);
                }
            }

            return null;
        }

        public void ModifyFootprint(FootprintModification modification, GableMode gableMode = GableMode.FullGable)
        {
            // The rectangle and L modifications act only when the shape test passes; otherwise the
            // footprint stays as it is with no error. Unknown values throw.
            switch (modification)
            {
                case FootprintModification.None:
                    return;
                case FootprintModification.ExtraGableRectangle:
                    if (IsRectangle())
                    {
                        ExtraGableRectangle(gableMode);
                    }

                    break;
                case FootprintModification.ExtraGableLShape:
                    if (IsLShape())
                    {
                        ExtraGableLShape(gableMode);
                    }

                    break;
                default:
                    throw new NotSupportedException($"unsupported modification {modification}");
            }
        }

        /// <summary>
        /// Walks forward while each next edge is not NoGable and runs within about 2.6 degrees of
        /// the start direction (dot of at least 0.999), returning the run's last edge. On a
        /// rectangle with start 1, edge 2 turns 90 degrees (dot 0), so 1 is returned. -1 comes back
        /// only if nothing up to index NumberOfVertices ends the run.
        /// </summary>
        private int FindGableEnd(int start)
        {
            Vector3D startDirection = GetEdge(start).Line.Direction.Normalize();
            for (int i = start + 1; i < NumberOfVertices + 1; i++)
            {
                Vector3D direction = GetEdge(i).Line.Direction.Normalize();
                if (GetEdgeProperties(i)?.Gable == GableMode.NoGable ||
                    direction.Dot(startDirection) < 0.999)
                {
                    return i - 1;
                }
            }

            return -1;
        }

        /// <summary>
        /// True when the edge before the run or after it continues in almost the same direction
        /// (dot above 0.99), so the run has no corner on that side to bound its gable.
        /// </summary>
        private bool NeedsGableOffset(int start, int end)
        {
            Vector3D before = GetEdge(start - 1).Line.Direction.Normalize();
            Vector3D current = GetEdge(start).Line.Direction.Normalize();
            Vector3D after = GetEdge(end + 1).Line.Direction.Normalize();
            return current.Dot(before) > 1 - EPSILON || current.Dot(after) > 1 - EPSILON;
        }

        /// <summary>
        /// Splits off a short jog at each end of the run and shifts the run by 0.1 along Direction
        /// crossed with Up. For one edge A to B with offset d: edge start becomes A to A+d, then
        /// A+d to B is split into A+d to B+d and a closing jog B+d to B. The middle loop runs zero
        /// times here; for longer runs it moves the inner vertices.
        /// </summary>
        private void AddGableOffset(int start, int end, GableMode gableMode)
        {
            Vector3D offsetDirection = GetEdge(start).Line.Direction.Normalize().Cross(Vector3D.Up)
                                       * FOOTPRINT_MOD_OFFSET;
            Edge se = GetEdge(start);
            SplitEdge(start, se.StartVertex.Coor + offsetDirection);

            // After the first split the run's edges sit one index later, so end + 1 is the former
            // last edge of the run.
            Edge ee = GetEdge(end + 1);
            SplitEdge(end + 1, ee.EndVertex.Coor + offsetDirection);

            // move middle vertices
            for (int i = start; i < end; i++)
            {
                GetEdge(i + 1).EndVertex.Coor += offsetDirection;
            }

            // The first split cloned this entry to start + 1, and it is read before the loop below
            // overwrites edge start.
            MappingPreference texturePreference = GetEdgeProperties(start)!.TextureMappingPreference;
            for (int i = start; i <= end + 2; i++)
            {
                // The two jog edges, start and end + 2, become FullGable with no mapping
                // semantics; the shifted run between them gets the requested mode and the run's
                // former preference.
                GetEdgeProperties(i)!.Gable =
                    i == start || i == end + 2 ? GableMode.FullGable : gableMode;
                GetEdgeProperties(i)!.TextureMappingPreference =
                    i == start || i == end + 2 ? MappingPreference.NoSemantics : texturePreference;
            }
        }

        public void AddGableOffset()
        {
            // NumberOfVertices is read on every pass, so the loop also covers edges inserted by
            // earlier offsets.
            for (int i = 0; i < NumberOfVertices; i++)
            {
                GableMode gable = GetEdgeProperties(i)!.Gable;

                if (gable != GableMode.NoGable)
                {
                    int start = i;
                    int end = FindGableEnd(start);
                    // Skips past the run; after an offset, which inserts two edges, the extra
                    // increment makes the next pass land on end + 2, the closing jog edge.
                    i = end;
                    if (NeedsGableOffset(start, end))
                    {
                        AddGableOffset(start, end, gable);
                        i++;
                    }
                }
            }
        }

        private void ExtraGableRectangle(GableMode gableMode)
        {
            // r1 is the gable length as a fraction of the longest edge, capped at 0.8; r2 is its
            // start, 0.1 plus a random share of 0.8 - r1. Example: longest 10 m, shorter neighbour
            // 4 m, r1 = 0.4; a draw of 0.5 gives r2 = 0.3, so cuts fall at 3 m and 7 m and the
            // middle 4 m piece gets gableMode.
            int longestIndex = FindLongestEdgeIndex();

            var longestEdge = GetEdge(longestIndex);
            double before = GetEdge(longestIndex - 1).Line.Length;
            double after = GetEdge(longestIndex + 1).Line.Length;

            var r1 = Math.Min(Math.Min(before, after) / longestEdge.Line.Length, 0.8);
            var r2 = FOOTPRINT_MOD_OFFSET + ((0.8 - r1) * RandomHelper.Instance.NextDouble());
            // Only acts at longestIndex; the two splits there shift later indices, but i equals
            // longestIndex just once.
            for (int i = 0; i < NumberOfVertices; i++)
            {
                if (i == longestIndex)
                {
                    Edge edge = GetEdge(i);
                    Vector3D direction = GetEdge(i).Line.Direction.Normalize();
                    Vector3D gableStart =
                        edge.StartVertex.Coor + r2 * direction * edge.Line.Length;
                    Vector3D gableEnd = gableStart + r1 * direction * edge.Line.Length;
                    SplitEdge(i, gableStart);
                    // The first split left the remainder at i + 1, so this cut divides that
                    // remainder and i + 1 becomes the middle piece.
                    SplitEdge(i + 1, gableEnd);
                    GetEdgeProperties(i + 1)!.Gable = gableMode;
                }
            }
        }

        private void ExtraGableLShape(GableMode gableMode)
        {
            // Marks a gable on a piece next to the longest edge as long as the shorter neighbour.
            // Example: longest 12, before 8, after 5: the edge before is split 5 m back from the
            // longest edge's start, and the new 5 m piece, directly before the longest edge, gets
            // gableMode.
            int longestIndex = FindLongestEdgeIndex();
            bool isFirst = longestIndex == 0;
            bool isLast = longestIndex == NumberOfVertices - 1;
            Edge longestEdge = GetEdge(longestIndex);
            Edge edgeBefore = GetEdge(longestIndex - 1);
            double before = edgeBefore.Line.Length;
            Vector3D directionBefore = edgeBefore.Line.Direction.Normalize();
            Edge edgeAfter = GetEdge(longestIndex + 1);
            double after = edgeAfter.Line.Length;
            Vector3D directionAfter = edgeAfter.Line.Direction.Normalize();

            if (before > after)
            {
                Vector3D splitPosition = longestEdge.StartVertex.Coor - directionBefore * after;
                SplitEdge(edgeBefore, splitPosition);
                // The new piece lands at the old longestIndex; if the longest edge was edge 0, the
                // edge before it was the last and the piece becomes the new last edge.
                GetEdgeProperties(isFirst ? NumberOfVertices - 1 : longestIndex)!.Gable = gableMode;
            }
            else
            {
                Vector3D splitPosition = longestEdge.EndVertex.Coor + directionAfter * before;
                SplitEdge(edgeAfter, splitPosition);
                // Here the part kept by edgeAfter, of length before, stays at longestIndex + 1, or
                // at 0 when the longest edge was the last.
                GetEdgeProperties(isLast ? 0 : (longestIndex + 1))!.Gable = gableMode;
            }
        }

        private int FindLongestEdgeIndex()
        {
            // Strict comparison keeps the first of equally long edges; the result is -1 when there
            // are no edges or all have zero length.
            double maxLength = 0;
            int maxIndex = -1;
            for (int i = 0; i < Edges.Count; i++)
            {
                double length = Edges[i].Line.Length;
                if (length > maxLength)
                {
                    maxLength = length;
                    maxIndex = i;
                }
            }

            return maxIndex;
        }

        public void AutoAssignGabledEdges(GableMode gableMode)
        {
            // NoGable clears every edge instead of assigning.
            if (gableMode == GableMode.NoGable)
            {
                RemoveAllGables();
                return;
            }

            // Rectangles use the parity rule, L-shapes the wing test with the extra i - 2 check,
            // and any other shape the wing test without it.
            if (IsRectangle())
            {
                AutoAssignGabledEdgesRectangle(gableMode);
            }
            else if (IsLShape())
            {
                AutoAssignGabledEdgesL(true, gableMode);
            }
            else
            {
                AutoAssignGabledEdgesL(false, gableMode);
            }
        }

        private void RemoveAllGables()
        {
            for (int i = 0; i < NumberOfVertices; i++)
            {
                GetEdgeProperties(i)!.Gable = GableMode.NoGable;
            }
        }

        private void AutoAssignGabledEdgesRectangle(GableMode gableMode)
        {
            // Example: longest index 2 marks edges 1 and 3 and leaves 0 and 2 as NoGable.
            int longestIndex = FindLongestEdgeIndex();
            for (int i = 0; i < NumberOfVertices; i++)
            {
                // Edges with the parity of the longest edge stay sloped, and the other (end) pair
                // gets the requested gable mode.
                _edgeProperties[i].Gable = i % 2 != longestIndex % 2 ? gableMode : GableMode.NoGable;
            }
        }

        /// <summary>
        /// An edge is marked when it looks like the end of a wing: shorter than the bounding box
        /// radius, neighbours pointing nearly opposite ways, a turn on the side matching the
        /// polygon's orientation, and unmarked neighbours. Marks set earlier in the loop count in
        /// later checks, so two adjacent edges are not both marked.
        /// </summary>
        private void AutoAssignGabledEdgesL(bool forceLShape, GableMode gableMode)
        {
            for (int i = 0; i < NumberOfVertices; i++)
            {
                Edge edge = GetEdge(i);
                Vector3D edgeDirection = edge.Line.Direction.Normalize();
                double edgeLength = edge.Line.Length;

                Edge edgeBefore = GetEdge(i - 1);
                Vector3D edgeBeforeDirection = edgeBefore.Line.Direction.Normalize();
                // Exact equality of normalized directions; a collinear neighbour is added to the
                // length and the check moves one edge further out, one step each way at most.
                if (edgeBeforeDirection == edgeDirection)
                {
                    edgeLength += edgeBefore.Line.Length;
                    edgeBefore = GetEdge(i - 2);
                    edgeBeforeDirection = edgeBefore.Line.Direction.Normalize();
                }

                Edge edgeAfter = GetEdge(i + 1);
                Vector3D edgeAfterDirection = edgeAfter.Line.Direction.Normalize();
                if (edgeAfterDirection == edgeDirection)
                {
                    edgeLength += edgeAfter.Line.Length;
                    edgeAfter = GetEdge(i + 2);
                    edgeAfterDirection = edgeAfter.Line.Direction.Normalize();
                }

                double anglediff = edgeBeforeDirection.AngleWith(edgeDirection);
                double edgeMax = GetBoundingBox().Radius;
                double perpendicularity = edgeAfterDirection.Dot(edgeBeforeDirection);

                // The turn test compares against 180 in opposite directions depending on whether
                // the normal points up or down.
                bool isUpDirection = GetNormal().Dot(Vector3D.Up) > 0;
                if (edgeLength < edgeMax && perpendicularity < (EPSILON - 1) &&
                    ((isUpDirection && anglediff > 180) || (!isUpDirection && anglediff < 180)) &&
                    GetEdgeProperties(i - 1)!.Gable == GableMode.NoGable &&
                    GetEdgeProperties(i + 1)!.Gable == GableMode.NoGable &&
                    (!forceLShape || GetEdgeProperties(i - 2)!.Gable == GableMode.NoGable))
                {
                    _edgeProperties[i].Gable = gableMode;
                }
            }
        }

        public bool IsRectangle()
        {
            // Exactly four vertices, with every turn within 3 degrees of 90 or 270.
            if (NumberOfVertices == 4)
            {
                List<double> angles = GetAngleList();
                foreach (double d in angles)
                {
                    if (Math.Abs(d - 90) > PERPENDICULAR_ANGLE_OFFSET &&
                        Math.Abs(d - 270) > PERPENDICULAR_ANGLE_OFFSET)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        public bool IsLShape()
        {
            return GetLShapeIndex() != -1;
        }

        private List<double> GetAngleList()
        {
            List<double> angles = [];
            for (int i = 0; i < NumberOfVertices; i++)
            {
                // Angle at vertex i is between the incoming and the outgoing direction; callers
                // compare against both 90 and 270, and indices -1 and NumberOfVertices are passed
                // at the ends.
                Vertex vertex = GetVertex(i - 1)!;
                Vertex vertex2 = GetVertex(i)!;
                Vertex vertex3 = GetVertex(i + 1)!;
                Vector3D u = (vertex2.Coor - vertex.Coor).Normalize();
                Vector3D v = (vertex3.Coor - vertex2.Coor).Normalize();
                angles.Add(u.AngleWith(v));
            }

            return angles;
        }

        /// <summary>
        /// Finds out if this is a perpendicular LShape, and returns the index of the corner part of the L
        /// </summary>
        public int GetLShapeIndex()
        {
            if (NumberOfVertices != 6)
            {
                return -1; // L shaped don't need to have 6 vertices, but they are the most efficient
            }

            List<double> angles = GetAngleList();

            // For an L with five turns near 90 and one near 270, the 90 search finds one outlier
            // and returns it, while the 270 search finds five and returns -1; the mirrored
            // orientation gives the opposite case.
            int indexLeft = GetCornerAngle(angles, 90);
            int indexRight = GetCornerAngle(angles, 270);

            if (indexLeft != -1 && indexRight == -1)
            {
                return indexLeft;
            }

            if (indexLeft == -1 && indexRight != -1)
            {
                return indexRight;
            }

            return -1; // neither or both 90 and 270 found 
        }


        private static int GetCornerAngle(List<double> angles, double majorityAngle)
        {
            // Returns the single index differing from majorityAngle by more than 3 degrees; zero
            // or several outliers give -1.
            List<int> others = new();
            for (int i = 0; i < angles.Count; i++)
            {
                if (Math.Abs(angles[i] - majorityAngle) > PERPENDICULAR_ANGLE_OFFSET)
                {
                    others.Add(i);
                }
            }

            if (others.Count == 1)
            {
                return others[0];
            }

            return -1;
        }

        public BuildingPolygon Clone()
        {
            // Copies geometry through the Polygon constructor without snapping, then every roof,
            // wall and texture setting.
            BuildingPolygon buildingPolygon =
                new(this)
                {
                    RoofType = RoofType,
                    Slope = Slope,
                    Slope2 = Slope2,
                    Slope2Distance = Slope2Distance,
                    ParapetsDepth = ParapetsDepth,
                    ParapetsHeight = ParapetsHeight,
                    ParapetsWidth = ParapetsWidth,
                    ParapetsWallTextureType = ParapetsWallTextureType,
                    Overhang = Overhang,
                    Height = Height,
                    RoofTextureConfiguration = RoofTextureConfiguration,
                    RoofTextureGroup = RoofTextureGroup,
                    RoofTexturePreferredIndex = RoofTexturePreferredIndex,
                    WallTextureConfiguration = WallTextureConfiguration,
                    WallTextureGroup = WallTextureGroup,
                    WallTexturePreferredIndex = WallTexturePreferredIndex
                };

            for (int i = 0; i < NumberOfVertices; i++)
            {
                // Assignment by index needs the copy to already hold one entry per vertex; each is
                // replaced by a Clone of this polygon's entry.
                buildingPolygon._edgeProperties[i] = _edgeProperties[i].Clone();
            }

            return buildingPolygon;
        }

        public void UpdatePolygon(Polygon polygon)
        {
            // Copies only vertex coordinates, and only when the counts match; edge properties and
            // settings stay as they are.
            if (NumberOfVertices != polygon.NumberOfVertices)
            {
                throw new InvalidDataException("Number of vertices should be the same");
            }

            for (int i = 0; i < NumberOfVertices; i++)
            {
                GetVertex(i).Coor = polygon.GetVertex(i).Coor;
            }
        }

        // UV-mapping basics: The first texture mapping preference takes in effect and adds vertices. Then the mapping preference of the next vertex is taken as the one to be applied to the established polygon. So the mapping preference as they are in the building site is useless, we have to move every vertex one entry ahead to take effect.
        public void MoveFirstVertexToEnd()
        {
            // transfer all edge properties, take whatever is in the slot at index 0 ...
            EdgeProperties? tempProperties = GetEdgeProperties(0);
            // ... move it to the end ...
            _edgeProperties.Add(tempProperties!);
            // ... and remove it at index 0.
            _edgeProperties.RemoveAt(0);

            // now do the same for the vertices
            Vertex tempVertex = GetVertex(0)!;
            // The base calls skip the overrides, which would append a fresh entry and drop another
            // at 0 after the list was already rotated above.
            base.AddVertex(tempVertex);
            base.RemoveEdge(0);
        }

        /// <summary>
        /// Copies the six texture settings from any textured element; geometry, roof shape and edge
        /// properties are left unchanged.
        /// </summary>
        public void CopyTextureSettingsFrom(TexturedBuildingElement fromElement)
        {
            WallTextureConfiguration = fromElement.WallTextureConfiguration;
            WallTextureGroup = fromElement.WallTextureGroup;
            WallTexturePreferredIndex = fromElement.WallTexturePreferredIndex;
            RoofTextureConfiguration = fromElement.RoofTextureConfiguration;
            RoofTextureGroup = fromElement.RoofTextureGroup;
            RoofTexturePreferredIndex = fromElement.RoofTexturePreferredIndex;
        }
    }
}
