/*
 * Builds roof and gable-wall geometry for a building from its weighted straight skeleton. The
 * constructor runs ConstructRoofFromSkeleton twice. The first pass works on the footprint and
 * keeps only near-vertical gable faces, as walls. The second works on the outline grown by the
 * overhang and keeps only sloped faces, as roof, lowered by the overhang drop. Each pass turns
 * skeleton faces into polygons whose Z holds distance from the outline, fills faces the skeleton
 * left out, splits them at the mansard break and at the roof texture's maximum segment length, and
 * only then turns Z into a height.
 */
#region

using EvviRex.Geometry;
using EvviRex.Utils;
using StraightSkeletonNet;
using StraightSkeletonNet.Primitives;
using System;
using System.Collections.Generic;
using System.IO;

#endregion

namespace EvviRex.Object.Building
{
    public class RoofSkeletonGeometryGenerator : GeometryGenerator
    {
        /// <summary>
        /// Updated with the overhang-buffered outline between the two passes, so edge lookups in
        /// the roof pass see the grown outline.
        /// </summary>
        private readonly BuildingPolygon _buildingPolygon;
        /// <summary>
        /// Faces whose source edge is half-gabled; SplitRoofPolygonsMansard finds them with
        /// Contains, so entries are the same polygon objects that go into the pass's polygon list.
        /// </summary>
        private List<Polygon> _halfGabledPolygons;
        /// <summary>
        /// Maps a vertex position before MoveTopVertexInwards to its position after, so
        /// CheckMovedVertices can move the same point in every other face that shares it.
        /// </summary>
        private Dictionary<Vector3D, Vector3D> _movedVertices;
        /// <summary>
        /// Added to every vertex height in AssignRoofHeight: zero in the wall pass, negative in the
        /// roof pass.
        /// </summary>
        private readonly double _heightOffset;
        /// <summary>
        /// Skeleton distance at which a mansard roof changes from Slope to Slope2; it is compared
        /// with vertex Z while Z still holds a distance.
        /// </summary>
        private readonly double _slope2Distance;
        /// <summary>
        /// Threshold on a face normal's dot product with Up; below it a face counts as a wall.
        /// </summary>
        private const double WALL_DOT_NORMAL = 0.05;

        public RoofSkeletonGeometryGenerator(BuildingPolygon building)
        {
            var skeletonCalculator = new SkeletonCalculator();

            _buildingPolygon = building;
            LoadTextures(_buildingPolygon, "");

            // First pass, on the unbuffered footprint: gable faces here become walls standing on
            // the wall tops.
            var skeleton = skeletonCalculator.CalculateSkeleton(_buildingPolygon);
            _heightOffset = 0;
            _slope2Distance = _buildingPolygon.Slope2Distance;
            ConstructRoofFromSkeleton(skeleton, GeometryMode.Wall);

            var bufferPolygon = new BufferPolygon();
            // Grow the outline by the overhang; the roof pass runs on this larger polygon.
            var overhangPolygon = bufferPolygon.AddBuffer(_buildingPolygon, _buildingPolygon.Overhang);
            _buildingPolygon.UpdatePolygon(overhangPolygon);

            skeleton = skeletonCalculator.CalculateSkeleton(_buildingPolygon);
            // The buffered outline lies Overhang outside the walls, so its eaves drop by Overhang
            // * tan(Slope). Example: Overhang 0.5 and Slope 45 give an offset of -0.5, so a point
            // 0.5 in from the new outline, on the old wall line, ends up at exactly Height.
            _heightOffset = -_buildingPolygon.Overhang * Math.Tan(_buildingPolygon.Slope * Math.PI / 180);
            // The mansard break distance grows by a term derived from Overhang, because every
            // distance in this pass is measured from the grown outline.
            _slope2Distance = _buildingPolygon.Slope2Distance +
                              _buildingPolygon.Overhang / Math.Cos(_buildingPolygon.Slope2Distance * Math.PI / 180);
            ConstructRoofFromSkeleton(skeleton, GeometryMode.Roof);
        }

        /// <summary>
        /// Finds the outline edge whose 2D endpoints equal the skeleton edge's in either direction,
        /// using exact double comparison; returns null when none matches.
        /// </summary>
        private Edge FindEdge(StraightSkeletonNet.Circular.Edge skeletonEdge)
        {
            foreach (var existingEdge in _buildingPolygon.Edges)
                if (existingEdge.StartVertex.Coor.X == skeletonEdge.Begin.X &&
                    existingEdge.StartVertex.Coor.Y == skeletonEdge.Begin.Y &&
                    existingEdge.EndVertex.Coor.X == skeletonEdge.End.X &&
                    existingEdge.EndVertex.Coor.Y == skeletonEdge.End.Y ||
                    existingEdge.StartVertex.Coor.X == skeletonEdge.End.X &&
                    existingEdge.StartVertex.Coor.Y == skeletonEdge.End.Y &&
                    existingEdge.EndVertex.Coor.X == skeletonEdge.Begin.X &&
                    existingEdge.EndVertex.Coor.Y == skeletonEdge.Begin.Y)
                    return existingEdge;

            return null;
        }

        /// <summary>
        /// An unmatched skeleton edge counts as not half-gabled.
        /// </summary>
        private bool CheckHalfGabledEdge(StraightSkeletonNet.Circular.Edge skeletonEdge)
        {
            var edge = FindEdge(skeletonEdge);
            if (edge == null)
                return false;

            var edgeProperties = _buildingPolygon.GetEdgeProperties(edge);
            return edgeProperties.Gable == GableMode.HalfGable;
        }

        /// <summary>
        /// Lifts a skeleton face to 3D with each vertex's skeleton distance as Z; AssignRoofHeight
        /// later turns that into a height.
        /// </summary>
        private static Polygon GetPolygonSkeleton(List<Vector2d> polygon, Skeleton skeleton)
        {
            var result = new Polygon();
            foreach (var vertex in polygon)
                result.AddVertex(new Vertex(vertex.X, vertex.Y, skeleton.Distances[vertex]));

            return result;
        }

        private void ConstructRoofFromSkeleton(Skeleton skeleton, GeometryMode mode)
        {
            // Stops with InvalidDataException before any polygon is built if any skeleton distance
            // exceeds 10000.
            CheckValidSkeleton(skeleton);

            // Reset per pass so half-gable membership and moved vertices from the wall pass do not
            // leak into the roof pass.
            _halfGabledPolygons = new List<Polygon>();
            _movedVertices = new Dictionary<Vector3D, Vector3D>();

            var polygons = new List<Polygon>();
            foreach (var result in skeleton.Edges)
            {
                var polygon = GetPolygonSkeleton(result.Polygon, skeleton);
                polygons.Add(polygon);

                var halfgabled = CheckHalfGabledEdge(result.Edge);
                if (halfgabled)
                    _halfGabledPolygons.Add(polygon);
            }

            // Faces the skeleton did not produce are rebuilt from edges used by only one face.
            var missingPolygons = FindSkeletonGaps(skeleton);
            polygons.AddRange(missingPolygons);

            // Splitting must happen while Z is still a distance, since the mansard split compares
            // Z with _slope2Distance.
            polygons = AssignHeightAndSplit(polygons);

            MapRoofTextures(polygons, mode);
        }

        private void MapRoofTextures(List<Polygon> polygons, GeometryMode mode)
        {
            foreach (var polygon in polygons)
                MapRoofTexture(polygon, mode);
        }

        /// <summary>
        /// When a wall texture exists, faces with |normal·Up| under 0.05 are walls: the wall pass
        /// keeps them, while the roof pass only textures them. Other faces get the roof texture and
        /// are kept only in the roof pass, so each kind is emitted in one pass.
        /// </summary>
        private void MapRoofTexture(Polygon polygon, GeometryMode mode)
        {
            var normal = polygon.GetNormal();
            if (WallTexture != null && Math.Abs(normal.Dot(Vector3D.Up)) < WALL_DOT_NORMAL)
            {
                var wallMapper = new TextureMapperWall(new[] { polygon }, WallTexture);
                // Windowed gables are chosen with probability WindowedGablePercentage.
                var gable = RandomHelper.Instance.NextDouble() <= WallTexture.WindowedGablePercentage;
                wallMapper.GenerateTextureMapping(gable ? TextureMappingMode.GableWindow : TextureMappingMode.GableNoSemantics);
                if (mode == GeometryMode.Roof)
                    return;

                AddWallPolygon(polygon);
            }
            else
            {
                if (RoofTexture != null)
                    TextureMapperRoof.MapRoofTexture(polygon, RoofTexture);

                if (mode == GeometryMode.Roof)
                    AddRoofPolygon(polygon);
            }
        }

        /// <summary>
        /// Order matters: split first, then apply moved vertices to every piece, then assign
        /// heights.
        /// </summary>
        private List<Polygon> AssignHeightAndSplit(List<Polygon> polygons)
        {
            var splitPolygons = SplitRoofPolygonsMansard(polygons);
            var lengthSplitPolygons = SplitRoofPolygonsLength(splitPolygons);

            CheckMovedVertices(lengthSplitPolygons);
            AssignRoofHeight(lengthSplitPolygons);

            return lengthSplitPolygons;
        }

        private void CheckMovedVertices(List<Polygon> polygons)
        {
            foreach (var polygon in polygons) CheckMovedVertices(polygon);
        }

        /// <summary>
        /// Replaces each vertex whose position is a key in _movedVertices with a copy of the moved
        /// position, so shared points stay joined across faces while each face owns its own copy.
        /// </summary>
        private void CheckMovedVertices(Polygon polygon)
        {
            for (var i = 0; i < polygon.NumberOfVertices; i++)
            {
                var vertex = polygon.GetVertex(i);
                if (!_movedVertices.TryGetValue(vertex.Coor, out var value))
                    continue;

                vertex.Coor = value.Clone();
            }
        }

        /// <summary>
        /// Chains missing edges into one polygon. Starting at the first edge's end, it repeatedly
        /// takes a remaining edge touching the last vertex (compared with ==) and appends its other
        /// end. It stops when no edge connects, leaving any unconnected edges unused. Fewer than
        /// three vertices give an empty list, and a downward-facing result is flipped to face up.
        /// </summary>
        private static List<Polygon> FindSkeletonGaps(Skeleton skeleton)
        {
            var missingEdgesFinder = new SkeletonMissingEdgesFinder(skeleton);

            var missingEdges = missingEdgesFinder.MissingEdges;

            var result = new List<Polygon>();
            if (missingEdges.Count == 0)
                return result;

            var polygon = new Polygon();
            polygon.AddVertex(missingEdges[0].EndVertex);
            var lastVertex = missingEdges[0].EndVertex;
            missingEdges.RemoveAt(0);

            var found = true;
            while (found && missingEdges.Count > 0)
            {
                found = false;
                for (var i = 0; i < missingEdges.Count; i++)
                {
                    var edge = missingEdges[i];
                    if (edge.StartVertex == lastVertex)
                    {
                        polygon.AddVertex(edge.EndVertex);
                        lastVertex = edge.EndVertex;
                        missingEdges.RemoveAt(i);
                        found = true;

                        break;
                    }

                    if (edge.EndVertex == lastVertex)
                    {
                        polygon.AddVertex(edge.StartVertex);
                        lastVertex = edge.StartVertex;
                        missingEdges.RemoveAt(i);
                        found = true;

                        break;
                    }
                }
            }

            if (polygon.NumberOfVertices < 3)
                return result;

            if (polygon.GetNormal().Dot(Vector3D.Up) < 0)
                polygon.FlipPolygon();

            result.Add(polygon);
            return result;
        }

        private List<Polygon> SplitRoofPolygonsLength(List<Polygon> polygons)
        {
            var result = new List<Polygon>();
            foreach (var polygon in polygons)
                result.AddRange(CheckRoofSegmentLength(polygon));

            return result;
        }

        /// <summary>
        /// Turns Z from a skeleton distance into a height with GetVertexHeight and adds
        /// _heightOffset.
        /// </summary>
        private void AssignRoofHeight(List<Polygon> polygons)
        {
            foreach (var polygon in polygons)
                for (var i = 0; i < polygon.NumberOfVertices; i++)
                {
                    var vertex = polygon.GetVertex(i);
                    vertex.Coor = new Vector3D(vertex.Coor.X, vertex.Coor.Y,
                        GetVertexHeight(vertex.Coor.Z) + _heightOffset);
                }
        }

        private static void CheckValidSkeleton(Skeleton skeleton)
        {
            foreach (var vertex in skeleton.Distances)
                if (vertex.Value > 10000)
                    throw new InvalidDataException("Skeleton contains huge vertices");
        }

        /// <summary>
        /// Non-mansard roofs rise by tan(Slope) per unit of distance. Mansard roofs use Slope up to
        /// _slope2Distance and Slope2 beyond it. Example: Height 10, Slope 45, Slope2 30,
        /// _slope2Distance 2 and distance 3 give 10 + 1·2 + 0.577·1 ≈ 12.58.
        /// </summary>
        private double GetVertexHeight(double dist)
        {
            var height = _buildingPolygon.Height;
            if (_buildingPolygon.RoofType != RoofType.Mansard || dist < _slope2Distance)
            {
                height += Math.Tan(_buildingPolygon.Slope * Math.PI / 180) * dist;
                return height;
            }

            height += Math.Tan(_buildingPolygon.Slope * Math.PI / 180) * _slope2Distance;
            height += Math.Tan(_buildingPolygon.Slope2 * Math.PI / 180) * (dist - _slope2Distance);

            return height;
        }

        private List<Polygon> SplitRoofPolygonsMansard(List<Polygon> polygons)
        {
            var result = new List<Polygon>();
            foreach (var polygon in polygons)
                result.AddRange(SplitRoofPolygonsMansard(polygon));

            return result;
        }

        /// <summary>
        /// Splits one face at the mansard break into a lower part (newPolygon) and an upper part
        /// (secondPolygon). Each vertex's edge from the previous vertex (index i - 1) is checked;
        /// if it crosses the break, an interpolated vertex at Z = _slope2Distance goes into both
        /// parts. Faces whose normal's Up component is under WALL_DOT_NORMAL put all their own
        /// vertices in newPolygon unless they are half-gabled mansard faces. Parts with fewer than
        /// three vertices are discarded.
        /// </summary>
        private List<Polygon> SplitRoofPolygonsMansard(Polygon polygon)
        {
            var halfgabled = _halfGabledPolygons.Contains(polygon);
            var dotCheck = polygon.GetNormal().Dot(Vector3D.Up) < WALL_DOT_NORMAL;

            var resultPolygons = new List<Polygon>();
            var newPolygon = new Polygon();
            var secondPolygon = new Polygon();

            for (var i = 0; i < polygon.NumberOfVertices; i++)
            {
                var vertex = polygon.GetVertex(i);
                var surroundingVertex = polygon.GetVertex(i - 1);

                if (_buildingPolygon.RoofType == RoofType.Mansard)
                {
                    if (EdgeCrossesSlopes(vertex.Coor, surroundingVertex.Coor))
                    {
                        // t is the fraction of the way from this vertex back to the previous one
                        // where Z reaches the break. Example: Z 4, previous Z 1 and break 2 give t
                        // = (4 - 2) / (4 - 1) = 2/3.
                        var t = (vertex.Coor.Z - _slope2Distance) / (vertex.Coor.Z - surroundingVertex.Coor.Z);
                        var newVertex = new Vertex(
                            vertex.Coor.X - t * (vertex.Coor.X - surroundingVertex.Coor.X),
                            vertex.Coor.Y - t * (vertex.Coor.Y - surroundingVertex.Coor.Y), _slope2Distance);
                        newPolygon.AddVertex(newVertex);
                        secondPolygon.AddVertex(newVertex.Clone());
                    }
                    else if (vertex.Coor.Z == _slope2Distance)
                    {
                        secondPolygon.AddVertex(vertex.Clone());
                    }
                }

                if (!dotCheck || halfgabled && _buildingPolygon.RoofType == RoofType.Mansard)
                    if (_buildingPolygon.RoofType != RoofType.Mansard || vertex.Coor.Z <= _slope2Distance)
                        newPolygon.AddVertex(vertex);
                    else
                        secondPolygon.AddVertex(vertex);
                else
                    newPolygon.AddVertex(vertex);
            }

            // For half-gabled mansard faces, the upper part's highest vertex is pulled in, and the
            // move is recorded for neighbouring faces.
            if (halfgabled && _buildingPolygon.RoofType == RoofType.Mansard)
                MoveTopVertexInwards(secondPolygon);

            if (newPolygon.NumberOfVertices > 2)
                resultPolygons.Add(newPolygon);

            if (secondPolygon.NumberOfVertices > 2)
                resultPolygons.Add(secondPolygon);

            return resultPolygons;
        }

        /// <summary>
        /// Moves the highest vertex against the face normal by its distance above the break, still
        /// in Z-as-distance space, and records the old and new positions. Dictionary.Add throws if
        /// an equal old position was already recorded in this pass.
        /// </summary>
        private void MoveTopVertexInwards(Polygon polygon)
        {
            var vertex = GetTopVertex(polygon);
            
            var oldVector = vertex.Coor.Clone();
            var normal = polygon.GetNormal();
            vertex.Coor -= (vertex.Coor.Z - _slope2Distance) * normal; 
            
            _movedVertices.Add(oldVector, vertex.Coor);
        }

        /// <summary>
        /// Returns the vertex with the greatest Z (the first one on ties), or null for a polygon
        /// without vertices.
        /// </summary>
        private static Vertex GetTopVertex(Polygon polygon)
        {
            var topVertex = double.MinValue;
            Vertex topEdge = null;
            for (var i = 0; i < polygon.NumberOfVertices; i++)
            {
                var vertex = polygon.GetVertex(i);
                if (!(vertex.Coor.Z > topVertex))
                    continue;

                topVertex = vertex.Coor.Z;
                topEdge = vertex;
            }

            return topEdge;
        }

        /// <summary>
        /// True only when the break lies strictly between the two Z values; an endpoint exactly on
        /// the break does not count.
        /// </summary>
        private bool EdgeCrossesSlopes(Vector3D v, Vector3D vp)
        {
            return v.Z > _slope2Distance && vp.Z < _slope2Distance ||
                   v.Z < _slope2Distance && vp.Z > _slope2Distance;
        }

        /// <summary>
        /// When the longest edge exceeds the roof texture's MaximumSegmentLength, the face is cut.
        /// Triangles are kept whole. Pentagons whose edges two steps before and after the longest
        /// are both short are split into two quads. All others are cut at MaximumSegmentLength from
        /// the longest edge's start. The first piece is kept and the remainder is checked again,
        /// until its longest edge fits or it is a triangle.
        /// </summary>
        private List<Polygon> CheckRoofSegmentLength(Polygon pol)
        {
            var result = new List<Polygon>();

            var longestEdgeIndex = pol.GetLongestEdgeIndex();
            var longestEdge = pol.GetEdge(longestEdgeIndex);
            // Edges two steps before and after the longest; only the pentagon case uses them.
            var edge1 = pol.GetEdge(longestEdgeIndex - 2);
            var edge2 = pol.GetEdge(longestEdgeIndex + 2);

            var distance = longestEdge.Line.Length;
            if (RoofTexture != null && distance > RoofTexture.MaximumSegmentLength)
            {
                if (pol.NumberOfVertices == 3)
                {
                    result.Add(pol);
                    return result;
                }

                if (pol.NumberOfVertices == 5 && edge1.Line.Length < RoofTexture.MaximumSegmentLength &&
                    edge2.Line.Length < RoofTexture.MaximumSegmentLength)
                {
                    result.AddRange(SplitOnOpposingConnection(longestEdge, edge1, edge2));
                    return result;
                }

                var dirNormal = longestEdge.Line.Direction.Normalize();
                // Example: a 25 long edge with a maximum of 10 is cut at 10, leaving 15 of that
                // edge in the remainder, which is checked again.
                var longestSplitVertex = longestEdge.Line.StartPoint +
                                         dirNormal * RoofTexture.MaximumSegmentLength;

                var splitEdge = FindSplitEdge(pol, longestEdgeIndex, longestSplitVertex, out var splitVertex);

                SplitPolygon(pol, longestEdgeIndex, longestSplitVertex, splitEdge, splitVertex,
                    out var outPoly1, out var outPoly2);
                result.Add(outPoly1);
                result.AddRange(CheckRoofSegmentLength(outPoly2));
            }
            else
            {
                result.Add(pol);
            }

            return result;
        }

        /// <summary>
        /// outPoly2 runs from the cut on the longest edge through the following vertices up to the
        /// split edge and ends at the opposing cut. outPoly1 runs from the opposing cut through the
        /// remaining vertices back to the first cut. Adding the vertex count to longestEdge lets
        /// the second loop run forward past the last index.
        /// </summary>
        private static void SplitPolygon(Polygon inPoly, int longestEdge, Vector3D longestSplitVertex, int splitEdge,
            Vector3D splitVertex, out Polygon outPoly1, out Polygon outPoly2)
        {
            outPoly2 = new Polygon();
            outPoly2.AddVertex(new Vertex(longestSplitVertex));
            for (var i = longestEdge + 1; i <= splitEdge; i++)
            {
                var vertex = inPoly.GetVertex(i);
                outPoly2.AddVertex(vertex.Clone());
            }

            outPoly2.AddVertex(new Vertex(splitVertex));
            outPoly2.CleanPolygon(1E-12);

            longestEdge += inPoly.NumberOfVertices;

            outPoly1 = new Polygon();
            outPoly1.AddVertex(new Vertex(splitVertex));
            for (var i = splitEdge + 1; i <= longestEdge; i++)
            {
                var vertex = inPoly.GetVertex(i);
                outPoly1.AddVertex(vertex.Clone());
            }

            outPoly1.AddVertex(new Vertex(longestSplitVertex));
            outPoly1.CleanPolygon(1E-12);
        }

        /// <summary>
        /// For quads, the opposing edge is the one two steps on, cut at its closest point to the
        /// first cut. Otherwise it scans edges from two after the longest to two before it, skips
        /// closest points lying ahead along the longest edge's direction, and takes the nearest
        /// one. If none qualifies, it returns longestEdge + 2 with the origin as the opposing
        /// point.
        /// </summary>
        private static int FindSplitEdge(Polygon pol, int longestEdge, Vector3D longestSplitVertex, out Vector3D
            opposingSplitVertex)
        {
            var splitEdge = longestEdge + 2;
            if (pol.NumberOfVertices == 4)
            {
                opposingSplitVertex = pol.GetEdge(splitEdge).Line.PointClosestToPoint(longestSplitVertex);
                return splitEdge;
            }

            var dir = pol.GetEdge(longestEdge).Line.Direction.Normalize();

            var dist = double.MaxValue;
            opposingSplitVertex = new Vector3D(0, 0, 0);
            for (var i = longestEdge + 2; i < longestEdge + pol.NumberOfVertices - 1; i++)
            {
                var middlePoint = pol.GetEdge(i).Line.PointClosestToPoint(longestSplitVertex);
                var vec = middlePoint - longestSplitVertex;
                var currentDist = vec.Length();
                if (vec.Dot(dir) > 0 || !(currentDist < dist))
                    continue;

                splitEdge = i;
                opposingSplitVertex = middlePoint;
                dist = currentDist;
            }

            return splitEdge;
        }

        /// <summary>
        /// Projects opposingEdge1's start onto the longest edge's line and builds two quads sharing
        /// that cut. One holds opposingEdge1 and the longest edge's start; the other holds the
        /// longest edge's end and opposingEdge2.
        /// </summary>
        private static List<Polygon> SplitOnOpposingConnection(Edge longestEdge, Edge opposingEdge1, Edge opposingEdge2)
        {
            var result = new List<Polygon>();
            var longestSplitVertex = longestEdge.Line.PointClosestToPoint(opposingEdge1.StartVertex.Coor);

            var newPolygon = new Polygon();
            newPolygon.AddVertex(new Vertex(longestSplitVertex));
            newPolygon.AddVertex(opposingEdge1.StartVertex.Clone());
            newPolygon.AddVertex(opposingEdge1.EndVertex.Clone());
            newPolygon.AddVertex(longestEdge.StartVertex.Clone());

            result.Add(newPolygon);

            var secondPolygon = new Polygon();
            secondPolygon.AddVertex(new Vertex(longestSplitVertex));
            secondPolygon.AddVertex(longestEdge.EndVertex.Clone());
            secondPolygon.AddVertex(opposingEdge2.StartVertex.Clone());
            secondPolygon.AddVertex(opposingEdge2.EndVertex.Clone());

            result.Add(secondPolygon);

            return result;
        }

        /// <summary>
        /// Decides which faces a pass keeps: walls in Wall, roof faces in Roof.
        /// </summary>
        private enum GeometryMode
        {
            Wall,
            Roof
        }
    }
}
