// Stand-in for StraightSkeletonNet: skeletons for roofs. A convex outline gets its weighted straight skeleton (the face
// of an edge is the part of the outline that the edge's wavefront, moving at the edge's weight, reaches first); any
// other outline joins both ends of every edge to one centre point (its area centroid), a hip roof without weights.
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
            if (IsConvex(polygon))
            {
                return BuildConvex(polygon, weights);
            }
            var skeleton = new Skeleton();
            Vector2d centre = Centroid(polygon);
            double height = double.MaxValue;
            for (int i = 0; i < polygon.Count; i++)
            {
                Vector2d begin = polygon[i], end = polygon[(i + 1) % polygon.Count];
                // Each face is the triangle of its edge and the centre. Where the centre cannot
                // see the whole outline, these triangles overlap or reach outside it, unlike the
                // library's faces, which tile the outline exactly.
                skeleton.Edges.Add(new EdgeResult(new Edge(begin, end), new List<Vector2d> { begin, end, centre }));
                skeleton.Distances[begin] = 0;
                height = Math.Min(height, DistanceToSegment(centre, begin, end));
            }
            // The centre's distance is its nearest distance to any edge segment, not the wavefront
            // time the library gives a skeleton node. For an outline whose centroid lies outside
            // it, that distance is measured from a point off the roof.
            skeleton.Distances[centre] = polygon.Count > 0 ? height : 0;
            return skeleton;
        }

        private static double SignedArea(List<Vector2d> polygon)
        {
            double area = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                Vector2d a = polygon[i], b = polygon[(i + 1) % polygon.Count];
                area += a.X * b.Y - b.X * a.Y;
            }
            return area / 2;
        }

        private static bool IsConvex(List<Vector2d> polygon)
        {
            double sign = Math.Sign(SignedArea(polygon));
            for (int i = 0; i < polygon.Count && sign != 0; i++)
            {
                Vector2d a = polygon[i], b = polygon[(i + 1) % polygon.Count], c = polygon[(i + 2) % polygon.Count];
                double cross = (b.X - a.X) * (c.Y - b.Y) - (b.Y - a.Y) * (c.X - b.X);
                if (cross * sign < -1e-9)
                    return false;
            }
            return sign != 0 && polygon.Count >= 3;
        }

        /// <summary>
        /// The time at which edge i's wavefront reaches p is its inward distance divided by its weight. Each face is
        /// the outline clipped to where its own edge comes first; points shared by faces are joined.
        /// </summary>
        private static Skeleton BuildConvex(List<Vector2d> polygon, List<double> weights)
        {
            int n = polygon.Count;
            double orientation = Math.Sign(SignedArea(polygon));
            var normals = new (double X, double Y, double W, double C)[n];
            for (int i = 0; i < n; i++)
            {
                Vector2d a = polygon[i], b = polygon[(i + 1) % n];
                double length = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
                double nx = -(b.Y - a.Y) / length * orientation, ny = (b.X - a.X) / length * orientation;
                double w = weights != null && i < weights.Count && weights[i] > 0 ? weights[i] : 1.0;
                normals[i] = (nx / w, ny / w, w, (a.X * nx + a.Y * ny) / w);
            }
            double Time(int i, double x, double y) => normals[i].X * x + normals[i].Y * y - normals[i].C;

            var skeleton = new Skeleton();
            var points = new List<Vector2d>(polygon);
            double eps = 1e-7 * polygon.Max(p => Math.Max(Math.Abs(p.X), Math.Abs(p.Y)) + 1);
            Vector2d Join(double x, double y)
            {
                Vector2d same = points.FirstOrDefault(p => Math.Abs(p.X - x) < eps && Math.Abs(p.Y - y) < eps);
                if (same == null)
                    points.Add(same = new Vector2d(x, y));
                return same;
            }

            for (int i = 0; i < n; i++)
            {
                var face = polygon.Select(p => (p.X, p.Y)).ToList();
                for (int j = 0; j < n && face.Count > 0; j++)
                {
                    if (j == i)
                        continue;
                    // keep the points where edge i arrives no later than edge j
                    double F((double X, double Y) p) => Time(i, p.X, p.Y) - Time(j, p.X, p.Y);
                    var clipped = new List<(double X, double Y)>();
                    for (int k = 0; k < face.Count; k++)
                    {
                        var p = face[k];
                        var q = face[(k + 1) % face.Count];
                        double fp = F(p), fq = F(q);
                        if (fp <= eps)
                            clipped.Add(p);
                        if ((fp > eps && fq < -eps) || (fp < -eps && fq > eps))
                        {
                            double t = fp / (fp - fq);
                            clipped.Add((p.X + t * (q.X - p.X), p.Y + t * (q.Y - p.Y)));
                        }
                    }
                    face = clipped;
                }

                var joined = new List<Vector2d>();
                foreach (var p in face)
                {
                    Vector2d point = Join(p.X, p.Y);
                    if (!joined.Contains(point))
                        joined.Add(point);
                }
                // outline points first: the edge's begin, its end, then the skeleton points
                int start = joined.IndexOf(polygon[i]);
                if (start > 0)
                    joined = joined.Skip(start).Concat(joined.Take(start)).ToList();
                skeleton.Edges.Add(new EdgeResult(new Edge(polygon[i], polygon[(i + 1) % n]), joined));
            }

            foreach (Vector2d p in points)
                skeleton.Distances[p] = polygon.Contains(p) ? 0 : Math.Max(0, Enumerable.Range(0, n).Min(j => Time(j, p.X, p.Y)));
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
