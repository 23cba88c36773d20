/*
 * Holds a closed polygon as a ring of edges, where each edge starts at one vertex and ends at the
 * start of the next, and the last edge wraps back to the first. AddVertex builds the ring, and the
 * index-based accessors wrap modulo the vertex count so that neighbours can be read past either
 * end. Geometric queries such as the normal, bounding box, containment and self-intersection read
 * the ring. CleanPolygon runs a fixed sequence of private passes that repair and simplify the ring
 * in place, while Scale, Rotate, Offset, Clone and ProjectPolygon return new polygons built from
 * cloned vertices. A cached bounding box is shared by the queries and is recomputed only after
 * something sets its stale flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using EvviRex.Interfaces;

namespace EvviRex.Geometry
{
    public class Polygon
    {
        /// <summary>
        /// Upper bound, in degrees away from 90, for corners that
        /// MakeNearPerpendicularAnglesPerpendicular snaps to a right angle.
        /// </summary>
        private const double PERPENDICULAR_ANGLE_OFFSET = 3.0;
        /// <summary>
        /// Lower bound of that band: corners closer to 90 degrees than this count as already
        /// perpendicular and are not moved.
        /// </summary>
        private const double SMALL_ANGLE = 0.000001;

        /// <summary>
        /// Cached result of GetBoundingBox, valid only while _updateBoundingBox is false.
        /// </summary>
        private BoundingBox _boundingBox;
        /// <summary>
        /// Edge i starts at vertex i and ends at the start of edge i + 1, and the last edge ends at
        /// edge 0's start, so the vertex count equals the edge count.
        /// </summary>
        private readonly List<Edge> _edgeList = [];
        /// <summary>
        /// Starts true so that the first GetBoundingBox call computes the box.
        /// </summary>
        private bool _updateBoundingBox = true;

        public Polygon()
        {
        }

        /// <summary>
        /// Copies the other polygon by cloning each of its vertices in order, so the ring is
        /// rebuilt through AddVertex and does not share the source's edges.
        /// </summary>
        protected Polygon(Polygon polygon)
        {
            SetFromPolygon(polygon);
        }

        private void SetFromPolygon(Polygon polygon)
        {
            for (int i = 0; i < polygon.NumberOfVertices; i++)
            {
                AddVertex(polygon.GetVertex(i).Clone());
            }
        }

        /// <summary>
        /// The box is computed lazily and cached until AddVertex, RemoveEdge or CleanPolygon marks it stale; it needs at least
        /// one vertex.
        /// </summary>
        public BoundingBox GetBoundingBox()
        {
            if (_updateBoundingBox)
            {
                _boundingBox = new()
                {
                    Min = GetMinVector(),
                    Max = GetMaxVector()
                };
                _updateBoundingBox = false;
            }
            return _boundingBox;
        }

        /// <summary>
        /// Component-wise maximum over all vertices, so the result can mix coordinates from
        /// different vertices: (1,5,0) and (3,2,0) give (3,5,0). It starts from vertex 0, so at
        /// least one vertex must exist.
        /// </summary>
        private Vector3D GetMaxVector()
        {
            Vector3D maxVector = GetVertex(0).Coor.Clone();
            for (int i = 0; i < NumberOfVertices; i++)
            {
                if (GetVertex(i).Coor.X > maxVector.X)
                {
                    maxVector.X = GetVertex(i).Coor.X;
                }
                if (GetVertex(i).Coor.Y > maxVector.Y)
                {
                    maxVector.Y = GetVertex(i).Coor.Y;
                }
                if (GetVertex(i).Coor.Z > maxVector.Z)
                {
                    maxVector.Z = GetVertex(i).Coor.Z;
                }
            }
            return maxVector;
        }

        /// <summary>
        /// Mirror of GetMaxVector, using the component-wise minimum.
        /// </summary>
        private Vector3D GetMinVector()
        {
            Vector3D minVector = GetVertex(0).Coor.Clone();
            for (int i = 0; i < NumberOfVertices; i++)
            {
                if (GetVertex(i).Coor.X < minVector.X)
                {
                    minVector.X = GetVertex(i).Coor.X;
                }
                if (GetVertex(i).Coor.Y < minVector.Y)
                {
                    minVector.Y = GetVertex(i).Coor.Y;
                }
                if (GetVertex(i).Coor.Z < minVector.Z)
                {
                    minVector.Z = GetVertex(i).Coor.Z;
                }
            }
            return minVector;
        }

        /// <summary>
        /// Lists coordinates in ring order and repeats the first one at the end (NumberOfVertices +
        /// 1 entries, through the wrapping GetVertex), giving a closed outline; it needs at least
        /// one vertex.
        /// </summary>
        [Browsable(false)]
        public List<Vector3D> Vertices
        {
            get
            {
                List<Vector3D> vectors = [];
                for (int i = 0; i < NumberOfVertices + 1; i++)
                {
                    vectors.Add(GetVertex(i).Coor);
                }
                return vectors;
            }
        }

        /// <summary>
        /// Newell's method: each edge adds terms built from its two endpoints, which stays usable
        /// for concave rings. Example: for (0,0,0),(1,0,0),(1,1,0),(0,1,0), only the edge from
        /// (1,1) to (0,1) adds to Z, (1 - 0) * (1 + 1) = 2, so the normalized result is (0,0,1).
        /// Counterclockwise order seen from +Z gives +Z.
        /// </summary>
        public Vector3D GetNormal()
        {
            Vector3D normal = new()
            {
                Type = Vector3D.VectorType.Normal
            };
            for (int i = 0; i < NumberOfVertices; i++)
            {
                Vector3D v0 = GetVertex(i).Coor;
                Vector3D v1 = GetVertex(i + 1).Coor;

                normal.X += (v0.Y - v1.Y) * (v0.Z + v1.Z);
                normal.Y += (v0.Z - v1.Z) * (v0.X + v1.X);
                normal.Z += (v0.X - v1.X) * (v0.Y + v1.Y);
            }
            return normal.Normalize();
        }

        public Vertex GetVertex(int index)
        {
            // Wraps any index into range, so callers can read i + 1, i + 2 or negative offsets.
            // With 4 vertices, 5 gives 1 and -1 gives 3; the correction is needed because C# %
            // keeps the sign. On an empty polygon the modulo divides by zero.
            index %= NumberOfVertices;
            if (index < 0)
            {
                index += NumberOfVertices;
            }
            return _edgeList[index].StartVertex;
        }

        public Edge GetEdge(int index)
        {
            // Same wrapping as GetVertex; returns the edge that starts at that vertex.
            index %= NumberOfVertices;
            if (index < 0)
            {
                index += NumberOfVertices;
            }
            return _edgeList[index];
        }

        public Polygon ProjectPolygon()
        {
            Polygon projectedPolygon = new();
            Vector3D normal = GetNormal();
            // d is chosen so that p·n + d is the signed distance of p from the plane through
            // vertex 0. Subtracting that distance times the unit normal from GetNormal drops each
            // point onto the plane. Example: with normal (0,0,1) and vertex 0 at z = 2, a vertex
            // at z = 2.5 has 0.5 taken off along Z.
            double d = -GetVertex(0).Coor.Dot(normal);

            for (int i = 0; i < NumberOfVertices; i++)
            {
                Vertex v = GetVertex(i).Clone();

                v.Coor = GetVertex(i).Coor - (normal * (GetVertex(i).Coor.Dot(normal) + d));

                projectedPolygon.AddVertex(v);
            }
            return projectedPolygon;
        }

        /// <summary>
        /// Keeps the ring closed on every append. The first vertex gets an edge to itself; each
        /// later vertex redirects the current last edge to end at v and adds an edge from v back to
        /// the first vertex. Adding A, B, C gives A→A, then A→B, B→A, then A→B, B→C, C→A.
        /// </summary>
        public virtual void AddVertex(Vertex v)
        {
            if (_edgeList.Count == 0)
            {
                _edgeList.Add(new Edge(v, v));
            }
            else
            {
                _edgeList[^1].EndVertex = v;
                _edgeList.Add(new Edge(v, _edgeList[0].StartVertex));
            }
            _updateBoundingBox = true;
        }

        /// <summary>
        /// Writes planar texture coordinates. It picks the coordinate plane the normal faces most
        /// directly, projects each vertex onto two axes of that plane, then stretches the projected
        /// 2D bounding box to the rectangle [left, right] x [down, up].
        /// </summary>
        public void AutoTextureMapping(double left = 0.0, double right = 1.0, double down = 0.0, double up = 1.0)
        {
            Vector3D normal = GetNormal();
            Vector3D uAxis, vAxis;

            // Project onto principal axes closest to normal
            double dotX = normal.Dot(new(1, 0, 0));
            double dotY = normal.Dot(new(0, 1, 0));
            double dotZ = normal.Dot(new(0, 0, 1));

            // The strict comparisons send ties between the largest components to the XY branch.
            // The sign of the dominant component flips the u axis.
            if (Math.Abs(dotX) > Math.Abs(dotY) && Math.Abs(dotX) > Math.Abs(dotZ))
            {
                // Project onto YZ plane
                uAxis = new(0, 0, 1.0 * Math.Sign(dotX));
                vAxis = new(0, 1, 0);
            }
            else if (Math.Abs(dotY) > Math.Abs(dotX) && Math.Abs(dotY) > Math.Abs(dotZ))
            {
                // Project onto XZ plane
                uAxis = new(-1.0 * Math.Sign(dotY), 0, 0);
                vAxis = new(0, 0, 1);
            }
            else
            {
                // Project onto XY plane
                uAxis = new(-1.0 * Math.Sign(dotZ), 0, 0);
                vAxis = new(0, 1, 0);
            }

            // Project vertices onto selected plane
            List<Vector3D> projectedCoordinates = [];
            for (int i = 0; i < NumberOfVertices; i++)
            {
                // Only X and Y carry the projected u and v values.
                Vector3D projectedVertex = new()
                {
                    X = GetVertex(i).Coor.Dot(uAxis),
                    Y = GetVertex(i).Coor.Dot(vAxis)
                };
                projectedCoordinates.Add(projectedVertex);
            }

            // Find 2D-bounding box of projected vertices
            double minX = projectedCoordinates[0].X;
            double maxX = projectedCoordinates[0].X;
            double minY = projectedCoordinates[0].Y;
            double maxY = projectedCoordinates[0].Y;

            foreach (Vector3D coordinates in projectedCoordinates)
            {
                if (coordinates.X < minX)
                {
                    minX = coordinates.X;
                }
                if (coordinates.X > maxX)
                {
                    maxX = coordinates.X;
                }
                if (coordinates.Y < minY)
                {
                    minY = coordinates.Y;
                }
                if (coordinates.Y > maxY)
                {
                    maxY = coordinates.Y;
                }
            }

            // Calculate scaling factors and offsets
            double uScale = right - left;
            double vScale = up - down;

            // Normalize and apply scaling
            foreach (Vector3D coordinate in projectedCoordinates)
            {
                // Linear remap from the projected range to the requested one. With u from 2 to 6
                // and left 0, right 1, a projected u of 4 becomes 0 + (4 - 2) * 1 / 4 = 0.5. If
                // every vertex shares the same projected u or v, the span is zero and the division
                // gives NaN.
                coordinate.X = left + ((coordinate.X - minX) * uScale / (maxX - minX));
                coordinate.Y = down + ((coordinate.Y - minY) * vScale / (maxY - minY));
            }

            // Store texture coordinates in vertices
            for (int i = 0; i < NumberOfVertices; i++)
            {
                // The projected list indices match the vertex indices, since both loops run from 0
                // to NumberOfVertices - 1.
                GetVertex(i).TexCoor.X = projectedCoordinates[i].X;
                GetVertex(i).TexCoor.Y = projectedCoordinates[i].Y;
            }
        }

        /// <summary>
        /// Runs the passes in a fixed order. Gaps are bridged first so every later pass sees a
        /// closed ring, and near-zero edges are dropped before the pair and direction tests. The
        /// size check repeats because spike removal deletes two edges at a time, and merging comes
        /// last. With fewer than three edges left the ring is emptied, and the later passes then
        /// loop over nothing.
        /// </summary>
        public void CleanPolygon(double eps = 0.000000000001)
        {
            FixBrokenEdges();
            RemoveEdgesWithDuplicatePoints(eps);
            CheckMoreThan3Vertices();
            RemoveEdgesOnTopOfEachOther();
            CheckMoreThan3Vertices();
            CombineEdgesWithSameDirection();
            _updateBoundingBox = true;
        }

        private void FixBrokenEdges()
        {
            // Wherever an edge's end does not coincide with the next edge's start, inserts a
            // bridging edge between them. Running backwards means an insertion at i + 1 shifts no
            // edge still to be visited. For the last edge, i + 1 equals the count, so Insert
            // appends, while GetEdge(i + 1) has wrapped to edge 0.
            for (int i = Edges.Count - 1; i >= 0; i--)
            {
                if (GetEdge(i).EndVertex.Coor != GetEdge(i + 1).StartVertex.Coor)
                {
                    Edge edge = new(GetEdge(i).EndVertex, GetEdge(i + 1).StartVertex);
                    Edges.Insert(i + 1, edge);
                }
            }
        }

        private void RemoveEdgesWithDuplicatePoints(double eps)
        {
            // Removes edges shorter than eps. RemoveEdge reconnects the previous edge to the
            // removed edge's end, so the ring stays closed, and backward iteration keeps the lower
            // indices valid.
            for (int i = NumberOfVertices - 1; i >= 0; i--)
            {
                if ((_edgeList[i].StartVertex.Coor - _edgeList[i].EndVertex.Coor).Length() < eps)
                {
                    RemoveEdge(i);
                }
            }
        }

        private void CheckMoreThan3Vertices()
        {
            // Exactly three edges are kept; only fewer are cleared.
            if (NumberOfVertices < 3)
            {
                _edgeList.Clear();
            }
        }

        private void RemoveEdgesOnTopOfEachOther()
        {
            // Detects spikes, where edge i goes from P to Q and edge i + 1 comes straight back
            // from Q to P, and removes both, leaving the neighbours meeting at P. When i is the
            // last edge its partner is edge 0, so both ends of the list are trimmed. The extra i--
            // skips past the pair just removed.
            for (int i = NumberOfVertices - 1; i >= 0; i--)
            {
                if (GetEdge(i).StartVertex.Coor == GetEdge(i + 1).EndVertex.Coor)
                {
                    if (i + 1 >= _edgeList.Count)
                    {
                        _edgeList.RemoveAt(i);
                        _edgeList.RemoveAt(0);
                    }
                    else
                    {
                        _edgeList.RemoveAt(i + 1);
                        _edgeList.RemoveAt(i);
                    }
                    i--;
                }
            }

            // Repeats the wrap-around test between the last and first edge. The second RemoveAt
            // reads NumberOfVertices after the first removal, so it still hits the original last
            // edge.
            if (NumberOfVertices > 2 && GetEdge(NumberOfVertices - 1).StartVertex.Coor == GetEdge(0).EndVertex.Coor)
            {
                _edgeList.RemoveAt(0);
                _edgeList.RemoveAt(NumberOfVertices - 1);
            }
        }

        private void CombineEdgesWithSameDirection()
        {
            // Merges consecutive edges with exactly equal normalized directions into one edge from
            // vertex i to vertex i + 2: A→B and B→C on one line become A→C. The new edge is built
            // before any removal, so the wrapped indices still refer to the original ring. When
            // edge i is the last one its partner is edge 0: after removing i the index equals the
            // count, so edge 0 is removed and the merged edge appended instead.
            for (int i = Edges.Count - 1; i >= 0; i--)
            {
                Edge edge1 = GetEdge(i);
                Edge edge2 = GetEdge(i + 1);

                Vector3D e1Direction = edge1.Line.Direction.Normalize();
                Vector3D e2Direction = edge2.Line.Direction.Normalize();

                if (e1Direction == e2Direction)
                {
                    Edge newEdge = new(GetVertex(i), GetVertex(i + 2));
                    _edgeList.RemoveAt(i);
                    if (i == _edgeList.Count)
                    {
                        _edgeList.RemoveAt(0);
                        _edgeList.Add(newEdge);
                    }
                    else
                    {
                        _edgeList.RemoveAt(i);
                        _edgeList.Insert(i, newEdge);
                    }
                }
            }
        }

        /// <summary>
        /// Reverses the list order and calls Reverse on each edge, so the ring is walked the other
        /// way. SetNormalAndPerformScasmChecks calls this when GetNormal points along the requested
        /// normal.
        /// </summary>
        public virtual void FlipPolygon()
        {
            _edgeList.Reverse();
            foreach (Edge edge in _edgeList)
            {
                edge.Reverse();
            }
        }

        /// <summary>
        /// Tests every ordered pair of distinct edges, so each pair is tested twice. It reports an
        /// intersection only when it lies within both segments and at a corner of neither, so
        /// neighbours meeting at their shared vertex do not count.
        /// </summary>
        public bool SelfIntersect()
        {
            foreach (Edge edgeA in _edgeList)
            {
                foreach (Edge edgeB in _edgeList)
                {
                    if (!ReferenceEquals(edgeA, edgeB))
                    {
                        LineIntersection intersection = new(edgeA.Line, edgeB.Line);
                        if (intersection.IntersectsOnA && intersection.IntersectsOnB && !intersection.IntersectsOnCornerA && !intersection.IntersectsOnCornerB)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Leaves the winding as it is; unlike SetNormalAndPerformScasmChecks, it neither flips the
        /// polygon nor compares directions.
        /// </summary>
        public void SetNormal(Vector3D normal)
        {
            for (int i = 0; i < NumberOfVertices; i++)
            {
                GetVertex(i).Normal = normal.Clone();
            }
        }

        /// <summary>
        /// A zero input falls back to the geometric normal. If GetNormal points along the normal
        /// (dot &gt; 0), the winding is flipped. With a zero input and a nonzero ring normal the
        /// dot is 1, so the polygon is always flipped.
        /// </summary>
        public void SetNormalAndPerformScasmChecks(Vector3D normalIn, bool shading)
        {
            if (normalIn.Length() == 0)
            {
                normalIn = GetNormal();
            }

            Vector3D normal = normalIn.Normalize();
            if (GetNormal().Dot(normal) > 0)
            {
                FlipPolygon();
            }
            else if (GetNormal().Dot(normal) == 0)
            {
                // A normal lying in the polygon's plane gives dot 0 and no clear side, so a copy
                // is turned by a fixed rotation and the test is repeated on it. The unrotated
                // normal is still what gets assigned below.
                Transformation t = new();
                t.SetRotation(5, 5, 5, AxisRotationOrder.ZXY_Intrinsic);
                Vector3D tmp = normal.Clone();
                tmp.Type = Vector3D.VectorType.Coordinate;
                tmp = t.Apply(tmp);
                tmp.Type = Vector3D.VectorType.Normal;
                if (GetNormal().Dot(tmp) > 0)
                {
                    FlipPolygon();
                }
            }

            for (int i = 0; i < NumberOfVertices; i++)
            {
                // Without shading, or where a vertex has no normal yet (zero length), each vertex
                // takes the polygon normal. With shading, existing per-vertex normals are kept and
                // only turned around when they point against it.
                if (!shading || GetVertex(i).Normal.Length() == 0)
                {
                    GetVertex(i).Normal = normal.Clone();
                }
                else
                {
                    if (GetVertex(i).Normal.Dot(normal) < 0)
                    {
                        GetVertex(i).Normal.Flip();
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a side for the geometric normal according to the option, then hands it to
        /// SetNormalAndPerformScasmChecks. Options other than the four tested pass the normal
        /// through unchanged.
        /// </summary>
        public void SetNormal(AutoNormalOptions option, bool shading)
        {
            Vector3D normal = GetNormal();
            normal.Type = Vector3D.VectorType.Normal;

            // The Y axis is taken as "up"
            Vector3D upVector = new(0, 1, 0);

            // Sign of the normal against vertex 0's position vector: a positive value means the
            // normal points away from the origin at that vertex. Example: vertex 0 at (0,0,10)
            // with normal (0,0,-1) gives -10, so auto flips it to (0,0,1) and autoinner keeps it.
            double innerOrInner = normal.Dot(GetVertex(0).Coor);

            // A zero dot product keeps the normal under auto and autoup and flips it under
            // autoinner and autodown.
            if (option == AutoNormalOptions.auto)
            {
                // normal not pointing inwards
                if (innerOrInner < 0)
                {
                    normal.Flip();
                }
            }
            else if (option == AutoNormalOptions.autoinner)
            {
                // normal pointing outwards, if innerOrInner = 0 then polygon is going through center of earth
                if (innerOrInner >= 0)
                {
                    normal.Flip();
                }
            }
            else if (option == AutoNormalOptions.autoup)
            {
                // normal not pointing up
                if (normal.Dot(upVector) < 0)
                {
                    normal.Flip();
                }
            }
            else if (option == AutoNormalOptions.autodown)
            {
                // normal not pointing down
                if (normal.Dot(upVector) >= 0)
                {
                    normal.Flip();
                }
            }

            SetNormalAndPerformScasmChecks(normal, shading);
        }

        /// <summary>
        /// Returns the live list, so edits through it change the polygon directly but do not mark
        /// the cached bounding box stale. FixBrokenEdges inserts this way and relies on
        /// CleanPolygon resetting the flag afterwards.
        /// </summary>
        [Browsable(false)]
        public List<Edge> Edges
        {
            get
            {
                return _edgeList;
            }
        }

        [Browsable(false)]
        public int NumberOfVertices
        {
            get
            {
                return _edgeList.Count;
            }
        }

        /// <summary>
        /// Rebuilds the ring from cloned vertices through AddVertex, so the copy has its own edges
        /// and a fresh bounding box cache. The result is always a base Polygon, even when this is
        /// called on a derived type.
        /// </summary>
        public Polygon Clone()
        {
            Polygon polyNew = new();
            for (int i = 0; i < NumberOfVertices; i++)
            {
                polyNew.AddVertex(GetVertex(i).Clone());
            }
            return polyNew;
        }

        public Polygon Scale(double scale)
        {
            return Scale(scale, scale, scale, false);
        }

        public Polygon Scale(double scale, bool aroundCenter)
        {
            return Scale(scale, scale, scale, aroundCenter);
        }

        /// <summary>
        /// Around the center, each coordinate is scaled about the bounding box center: with center
        /// x 2 and factor 3, x 4 becomes 3 * (4 - 2) + 2 = 8. Otherwise coordinates are scaled
        /// about the origin.
        /// </summary>
        private Polygon Scale(double sx, double sy, double sz, bool aroundCenter)
        {
            Polygon polyNew = new();

            // The center is computed in both cases, so even plain scaling needs at least one
            // vertex.
            Vector3D center = GetBoundingBox().Center;

            for (int i = 0; i < NumberOfVertices; i++)
            {
                Vertex v = GetVertex(i).Clone();
                if (aroundCenter)
                {
                    v.Coor.X = sx * (v.Coor.X - center.X) + center.X;
                    v.Coor.Y = sy * (v.Coor.Y - center.Y) + center.Y;
                    v.Coor.Z = sz * (v.Coor.Z - center.Z) + center.Z;
                }
                else
                {
                    v.Coor.X *= sx;
                    v.Coor.Y *= sy;
                    v.Coor.Z *= sz;
                }
                polyNew.AddVertex(v);
            }
            return polyNew;
        }

        public Polygon Rotate(double angle)
        {
            Polygon polyNew = new();
            Transformation transformation = new();
            transformation.SetRotation(0.0, 0.0, angle, AxisRotationOrder.ZXY_Intrinsic);

            // Each point is shifted so the center sits at the origin, transformed, then shifted
            // back. Only the third rotation argument is set.
            Vector3D center = GetBoundingBox().Center;

            for (int i = 0; i < NumberOfVertices; i++)
            {
                Vertex v = GetVertex(i).Clone();
                Vector3D rotatedPoint = v.Coor - center;
                rotatedPoint = transformation.Apply(rotatedPoint) + center;

                v.Coor = rotatedPoint;
                polyNew.AddVertex(v);
            }
            return polyNew;
        }

        public Polygon Offset(Vector3D offset)
        {
            Polygon polyNew = new();

            for (int i = 0; i < NumberOfVertices; i++)
            {
                Vertex v = GetVertex(i).Clone();
                v.Coor += offset;
                polyNew.AddVertex(v);
            }
            return polyNew;
        }

        /// <summary>
        /// The empty check comes first because GetBoundingBox needs a vertex, and the ||
        /// short-circuits before calling it.
        /// </summary>
        public InsidePolygon IsInside(Vector3D pos, double eps = 0.00000001)
        {
            // For performance, do a quick bounding box check first
            if (NumberOfVertices == 0 || !GetBoundingBox().IsInside(pos))
            {
                return InsidePolygon.Outside;
            }

            // Casts a segment from a point beyond the bounding box to pos. The outside end lies
            // beyond the box, so a corner hit on this segment can only be pos itself.
            Line l = new(GetVertexOutsidePolygon(pos), pos);
            // for performance
            BoundingBox lineBox = l.GetBoundingBox();
            // A proper crossing adds 2 and a pass through a polygon corner adds 1 for each of its
            // two edges, so nInt is twice the number of crossings. An odd number of crossings
            // means inside: nInt of 2 or 6 gives Inside, 4 gives Outside, and an odd nInt gives
            // Outside.
            int nInt = 0;
            foreach (Edge edge in Edges)
            {
                // for performance
                if (edge.GetBoundingBox().Overlaps(lineBox))
                {
                    LineIntersection li = new(l, edge.Line, eps);
                    // pos lies on this edge, so the answer is final.
                    if (li.IntersectsOnCornerA && li.IntersectsOnB)
                    {
                        return InsidePolygon.OnEdge;
                    }
                    else if (li.IntersectsOnCornerB && li.IntersectsOnA)
                    {
                        nInt++; // corner can count as one intersection
                    }
                    else if (li.IntersectsOnA && li.IntersectsOnB)
                    {
                        nInt += 2;
                    }
                }
            }

            // A corner can count twice if corners both line on the outside point line
            if (nInt > 0 && nInt % 2 == 0 && nInt % 4 != 0)
            {
                return InsidePolygon.Inside;
            }
            return InsidePolygon.Outside;
        }

        public Vector3D GetVertexOutsidePolygon(Vector3D pos)
        {
            //Take bounding box of polygon, make sure point is outside polygon in both
            //x and y directions
            BoundingBox bb = GetBoundingBox();
            // Moves pos by 1.1 times the box diagonal. No two points of the box are farther apart
            // than the diagonal, so a pos inside the box lands outside it. Example: a flat 3 by 4
            // box has diagonal 5, so the point moves 5.5.
            double diagonal = (bb.Max - bb.Min).Length();
            diagonal *= 1.1; //make it a bit longer

            //Degenerate to 2D
            Vector3D direction = bb.Min.Z == bb.Max.Z ? new Vector3D(10, 0.1, 0.0).Normalize() : (GetVertex(1).Coor - GetVertex(0).Coor).Normalize();
            // A box flat in Z uses a fixed direction in the XY plane; otherwise the direction of
            // the first edge is used.
            return pos + (direction * diagonal);
        }

        /// <summary>
        /// e is shortened to end at v, and a new edge from v to e's old end is placed right after
        /// it, so the ring stays closed.
        /// </summary>
        public virtual void SplitEdge(Edge e, Vertex v)
        {
            Edge edge = new(v, e.EndVertex);
            e.EndVertex = v;
            _edgeList.Insert(_edgeList.IndexOf(e) + 1, edge);
        }

        /// <summary>
        /// Removes the vertex at index by dropping its edge and stretching the previous edge (the
        /// last edge when index is 0) to the removed edge's end. Example: A→B, B→C, C→A with index
        /// 1 becomes A→C, C→A.
        /// </summary>
        public virtual void RemoveEdge(int index)
        {
            if (index == 0)
            {
                Edges[^1].EndVertex = Edges[index].EndVertex;
                Edges.RemoveAt(index);
            }
            else
            {
                Edges[index - 1].EndVertex = Edges[index].EndVertex;
                Edges.RemoveAt(index);
            }
            _updateBoundingBox = true;
        }

        public void RemoveEdge(Edge edge)
        {
            // An edge not found gives -1, and the indexer in RemoveEdge(int) then throws.
            int index = Edges.IndexOf(edge);
            RemoveEdge(index);
        }

        public void RemoveEdge(Vertex vertex)
        {
            int index = GetVertexIndex(vertex);
            RemoveEdge(index);
        }

        private int GetVertexIndex(Vertex v)
        {
            // Returns the index of the first edge whose start vertex matches under ==, or -1.
            for (int i = 0; i < NumberOfVertices; i++)
            {
                if (_edgeList[i].StartVertex == v)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Overwrites the file with one "x y z" line per vertex, in ring order and without
        /// repeating the first vertex.
        /// </summary>
        public void WriteDebugFile(string filename)
        {
            using StreamWriter stream = new(filename, false);
            WriteDebugInformation(stream);
            stream.Close();
        }

        private void WriteDebugInformation(StreamWriter stream)
        {
            for (int i = 0; i < NumberOfVertices; i++)
            {
                Vertex v = GetVertex(i);
                stream.WriteLine("{0} {1} {2}", v.Coor.X, v.Coor.Y, v.Coor.Z);
            }
        }

        public void MakeNearPerpendicularAnglesPerpendicular()
        {
            // Twice the bounding radius, taken once before any vertex moves.
            double longDistance = 2.0 * GetBoundingBox().Radius;
            for (int i = 0; i < NumberOfVertices; i++)
            {
                // For each corner v2 between v1 and v3 whose angle lies within the band around 90
                // degrees, moves v2 to the point on the line from v1 along the incoming edge that
                // is closest to v3. Example: v1 (0,0,0), v2 (10,0,0), v3 (10.1,5,0) is about 88.9
                // degrees, so v2 moves to (10.1,0,0). Vertices move in place in order, so later
                // corners see the earlier changes, and the last two corners wrap to the start.
                Vertex v1 = GetVertex(i);
                Vertex v2 = GetVertex(i + 1);
                Vertex v3 = GetVertex(i + 2);

                Vector3D edgeDirection = (v2.Coor - v1.Coor).Normalize();
                Vector3D nextEdgeDirection = (v3.Coor - v2.Coor).Normalize();

                double angleOffset = Math.Abs(edgeDirection.ShortestAngleWith(nextEdgeDirection) - 90.0);

                // Only change the direction of near-90-degree angles,
                // do not change perpendicular angles, as they are already perpendicular
                if (angleOffset > SMALL_ANGLE && angleOffset < PERPENDICULAR_ANGLE_OFFSET)
                {
                    Line line = new(v1.Coor, v1.Coor + longDistance * edgeDirection);
                    Vector3D closestPoint = line.PointClosestToPoint(v3.Coor);
                    v2.Coor = closestPoint;
                }
            }
        }

        /// <summary>
        /// Returns the first edge of greatest length. With no edges, or only zero-length ones, it
        /// returns null despite the non-nullable return type.
        /// </summary>
        public Edge GetLongestEdge()
        {
            double longestDistance = 0;
            Edge? longestEdge = null;
            foreach (Edge edge in Edges)
            {
                if (edge.Line.Length > longestDistance)
                {
                    longestDistance = edge.Line.Length;
                    longestEdge = edge;
                }
            }
            return longestEdge!;
        }

        public int GetLongestEdgeIndex()
        {
            Edge longestEdge = GetLongestEdge();
            // Looking up a null result gives -1, so an empty or all-zero-length polygon yields -1.
            return Edges.IndexOf(longestEdge);
        }
    }
}
