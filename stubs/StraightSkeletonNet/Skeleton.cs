// Stand-in for StraightSkeletonNet: a plain skeleton for roofs. Build joins both ends of every outline edge to one
// centre point (the outline's area centroid), which gives a hip roof; edge weights are not used.
using StraightSkeletonNet.Circular;
using StraightSkeletonNet.Primitives;

namespace StraightSkeletonNet.Primitives
{
    public class Vector2d : IEquatable<Vector2d>
    {
        public double X;
        public double Y;

        public Vector2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(Vector2d other) => other != null && X == other.X && Y == other.Y;
        public override bool Equals(object obj) => Equals(obj as Vector2d);
        public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();
        public override string ToString() => $"({X}, {Y})";
    }
}

namespace StraightSkeletonNet.Circular
{
    public class Edge
    {
        public Edge(Vector2d begin, Vector2d end)
        {
            Begin = begin;
            End = end;
        }

        public Vector2d Begin { get; }
        public Vector2d End { get; }
    }
}

namespace StraightSkeletonNet
{
    /// <summary>One outline edge and the roof face above it (outline points first, then skeleton points).</summary>
    public class EdgeResult
    {
        public EdgeResult(Edge edge, List<Vector2d> polygon)
        {
            Edge = edge;
            Polygon = polygon;
        }

        public Edge Edge { get; }
        public List<Vector2d> Polygon { get; }
    }

    public class Skeleton
    {
        public List<EdgeResult> Edges { get; } = new List<EdgeResult>();
        /// <summary>Each point's distance from the outline: 0 on the outline.</summary>
        public Dictionary<Vector2d, double> Distances { get; } = new Dictionary<Vector2d, double>();
    }

    public static class SkeletonBuilder
    {
        public static Skeleton Build(List<Vector2d> polygon, List<double> weights = null)
        {
            var skeleton = new Skeleton();
            Vector2d centre = Centroid(polygon);
            double height = double.MaxValue;
            for (int i = 0; i < polygon.Count; i++)
            {
                Vector2d begin = polygon[i], end = polygon[(i + 1) % polygon.Count];
                skeleton.Edges.Add(new EdgeResult(new Edge(begin, end), new List<Vector2d> { begin, end, centre }));
                skeleton.Distances[begin] = 0;
                height = Math.Min(height, DistanceToSegment(centre, begin, end));
            }
            skeleton.Distances[centre] = polygon.Count > 0 ? height : 0;
            return skeleton;
        }

        private static Vector2d Centroid(List<Vector2d> polygon)
        {
            double area = 0, x = 0, y = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                Vector2d a = polygon[i], b = polygon[(i + 1) % polygon.Count];
                double cross = a.X * b.Y - b.X * a.Y;
                area += cross;
                x += (a.X + b.X) * cross;
                y += (a.Y + b.Y) * cross;
            }
            if (Math.Abs(area) < 1e-12)
                return new Vector2d(polygon.Average(p => p.X), polygon.Average(p => p.Y));
            return new Vector2d(x / (3 * area), y / (3 * area));
        }

        private static double DistanceToSegment(Vector2d p, Vector2d a, Vector2d b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double lengthSquared = dx * dx + dy * dy;
            double t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSquared));
            double ex = a.X + t * dx - p.X, ey = a.Y + t * dy - p.Y;
            return Math.Sqrt(ex * ex + ey * ey);
        }
    }
}
