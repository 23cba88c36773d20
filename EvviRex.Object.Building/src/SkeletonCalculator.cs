/*
 * Computes a weighted straight skeleton for a building outline and reads roof ridges from it.
 * CalculateSkeleton gives each outline edge a weight from its gable mode: 1.0 for normal edges and
 * 0.01 for gabled ones. Where possible, it rotates the polygon and its weights together so the
 * first and last edges are normal, then passes the 2D vertices to SkeletonBuilder. That rotation
 * changes the vertex order of the BuildingPolygon passed in. GetLongestRoofPeakEdge builds a
 * skeleton the same way and picks its longest level ridge.
 */
#region

using System;
using System.Collections.Generic;
using EvviRex.Geometry;
using StraightSkeletonNet;
using StraightSkeletonNet.Primitives;

#endregion

namespace EvviRex.Object.Building
{
    public class SkeletonCalculator
    {
        public Skeleton CalculateSkeleton(BuildingPolygon polygon)
        {
            // Stored for the helper methods; each call replaces it.
            _buildingPolygon = polygon;

            var weights = DetermineEdgeWeights();
            if (weights != null)
                EnsureNoGabledEdgeStartEnd(weights);

            var vertices = new List<Vector2d>();
            for (var i = 0; i < polygon.NumberOfVertices; i++)
            {
                var o = polygon.GetVertex(i).Coor;
                vertices.Add(new Vector2d(o.X, o.Y));
            }

            return SkeletonBuilder.Build(vertices, weights);
        }

        private List<double> DetermineEdgeWeights()
        {
            var weights = new List<double>();
            for (var i = 0; i < _buildingPolygon.NumberOfVertices; i++)
            {
                var edgeProperties = _buildingPolygon.GetEdgeProperties(i);
                weights.Add(_weightDict[edgeProperties.Gable]);
            }

            return weights;
        }

        /// <summary>
        /// Rotates weights and polygon in step until the list starts at an index i where edges i -
        /// 1 and i are both normal. Example: weights [0.01, 1, 1, 0.01] give i = 2, and two
        /// rotations yield [1, 0.01, 0.01, 1]. Without two adjacent normal edges, nothing changes.
        /// </summary>
        private void EnsureNoGabledEdgeStartEnd(List<double> weights)
        {
            if (!StartEndIsGable(weights))
                return;

            var firstNoGabledIndex = FindNewStart(weights);
            if (firstNoGabledIndex == -1)
                return;

            for (var i = 0; i < firstNoGabledIndex; i++)
            {
                var startWeight = weights[0];
                weights.Add(startWeight);
                weights.RemoveAt(0);

                _buildingPolygon.MoveFirstVertexToEnd();
            }
        }

        private static int FindNewStart(List<double> weights)
        {
            for (var i = 1; i < weights.Count; i++)
                if (weights[i - 1] == NORMAL_EDGE_WEIGHT &&
                    weights[i] == NORMAL_EDGE_WEIGHT)
                    return i;

            return -1;
        }

        private static bool StartEndIsGable(List<double> weights)
        {
            return weights[0] != NORMAL_EDGE_WEIGHT ||
                   weights[^1] != NORMAL_EDGE_WEIGHT;
        }

        /// <summary>
        /// For each skeleton face, takes its greatest distance and the vertices at exactly that
        /// distance. Only faces with exactly two such vertices, a level ridge, count. Faces below
        /// minDistance and ridges shorter than minLength are skipped. The longest ridge is returned
        /// as an edge at Z = 0, or null if none qualifies.
        /// </summary>
        public Edge GetLongestRoofPeakEdge(BuildingPolygon polygon, double minLength = 0, double minDistance = 0)
        {
            var skeleton = CalculateSkeleton(polygon);

            Edge result = null;
            var maxLength = double.MinValue;
            foreach (var edge in skeleton.Edges)
            {
                var dist = GetMaxDistance(skeleton, edge);
                if (dist < minDistance)
                    continue;

                var v = GetVerticesWithDistance(skeleton, edge, dist);
                if (v.Length != 2)
                    continue;

                var skeletonEdge = new Edge(new Vector3D(v[0].X, v[0].Y, 0), new Vector3D(v[1].X, v[1].Y, 0));
                var width = skeletonEdge.Line.Length;
                if (width < minLength || !(width > maxLength))
                    continue;

                maxLength = width;
                result = skeletonEdge;
            }

            return result;
        }

        private static double GetMaxDistance(Skeleton skeleton, EdgeResult result)
        {
            var maxDist = double.MinValue;
            foreach (var v in result.Polygon)
            {
                if (skeleton.Distances[v] > maxDist)
                    maxDist = skeleton.Distances[v];
            }

            return maxDist;
        }

        private static int GetNumberVerticesWithDistance(Skeleton skeleton, EdgeResult result, double distance)
        {
            var numberVertices = 0;
            foreach (var v in result.Polygon)
            {
                if (skeleton.Distances[v] == distance)
                    numberVertices++;
            }

            return numberVertices;
        }

        /// <summary>
        /// Counts matches first to size the array, then fills it; both passes compare distances
        /// with exact equality.
        /// </summary>
        private static Vector2d[] GetVerticesWithDistance(Skeleton skeleton, EdgeResult result, double distance)
        {
            var index = 0;
            var vertices = new Vector2d[GetNumberVerticesWithDistance(skeleton, result, distance)];
            foreach (var v in result.Polygon)
            {
                if (skeleton.Distances[v] != distance)
                    continue;

                vertices[index] = v;
                index++;
            }

            return vertices;
        }

        private BuildingPolygon _buildingPolygon;
        private const double GABLE_EDGE_WEIGHT = 0.01;
        private const double NORMAL_EDGE_WEIGHT = 1.0;

        private readonly Dictionary<GableMode, double> _weightDict = new()
        {
            { GableMode.NoGable, NORMAL_EDGE_WEIGHT },
            { GableMode.FullGable, GABLE_EDGE_WEIGHT },
            { GableMode.HalfGable, GABLE_EDGE_WEIGHT }
        };
    }
}
