/*
 * Finds straight-skeleton edges that border only one face; these mark gaps the skeleton left
 * uncovered. The constructor counts every face edge, lifting each endpoint to its skeleton
 * distance as Z, and fills MissingEdges with the edges counted once.
 */
#region

using EvviRex.Geometry;
using StraightSkeletonNet;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace EvviRex.Object.Building
{
    public class SkeletonMissingEdgesFinder
    {
        public List<Edge> MissingEdges { get; } = new List<Edge>();

        private readonly Skeleton _skeleton;
        private readonly Dictionary<Edge, int> _edgeCounts = new Dictionary<Edge, int>();

        public SkeletonMissingEdgesFinder(Skeleton skeleton)
        {
            _skeleton = skeleton;

            foreach (var skeletonEdge in skeleton.Edges)
            {
                // Two-point faces contribute only the skeleton edge itself.
                if (skeletonEdge.Polygon.Count == 2)
                {
                    CheckTwoPointPolygon(skeletonEdge);
                    continue;
                }

                CheckPolygonEdges(skeletonEdge);
            }

            AddSingleCountedEdgesAsMissing();
        }

        private void CheckTwoPointPolygon(EdgeResult edge)
        {
            var newEdge = new Edge(
                new Vertex(edge.Edge.Begin.X, edge.Edge.Begin.Y, _skeleton.Distances[edge.Edge.Begin]),
                new Vertex(edge.Edge.End.X, edge.Edge.End.Y, _skeleton.Distances[edge.Edge.End]));

            CountEdge(newEdge);
        }

        /// <summary>
        /// Counts each side from vertex i - 1 (wrapping at 0) to vertex i. Sides with both ends at
        /// distance zero are skipped because they lie on the outline.
        /// </summary>
        private void CheckPolygonEdges(EdgeResult edge)
        {
            var count = edge.Polygon.Count;
            for (var i = 0; i < count; i++)
            {
                var start = edge.Polygon[i];
                var end = edge.Polygon[i == 0 ? count - 1 : i - 1];

                if (_skeleton.Distances[start] == 0 && _skeleton.Distances[end] == 0) continue;

                var newEdge = new Edge(
                    new Vector3D(end.X, end.Y, _skeleton.Distances[end]),
                    new Vector3D(start.X, start.Y, _skeleton.Distances[start])
                );

                CountEdge(newEdge);
            }
        }

        /// <summary>
        /// Matches an already counted edge in either direction by a linear scan, so total counting
        /// time grows with the square of the edge count.
        /// </summary>
        private Edge FindEdge(Edge e)
        {
            return _edgeCounts.Where(kv => kv.Key.IsEqualTo(e) || kv.Key.IsReverseOf(e)).Select(kv => kv.Key).
                FirstOrDefault();
        }

        private void CountEdge(Edge e)
        {
            var existingEdge = FindEdge(e);
            if (existingEdge == null)
            {
                _edgeCounts.Add(e, 1);
                return;
            }

            _edgeCounts[existingEdge]++;
        }

        /// <summary>
        /// An edge counted once has no second face on its other side.
        /// </summary>
        private void AddSingleCountedEdgesAsMissing()
        {
            foreach (var (edge, value) in _edgeCounts)
                if (value == 1)
                    MissingEdges.Add(edge);
        }
    }
}
