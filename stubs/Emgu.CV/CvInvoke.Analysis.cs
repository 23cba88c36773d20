// Stand-in for Emgu.CV: CvInvoke's analysis functions the callers call (contours, components, k-means, Canny).
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace Emgu.CV
{
    public static partial class CvInvoke
    {
        // Neighbour steps (row, column), counter-clockwise on screen starting east.
        private static readonly int[] Dr = { 0, -1, -1, -1, 0, 1, 1, 1 };
        private static readonly int[] Dc = { 1, 1, 0, -1, -1, -1, 0, 1 };

        /// <summary>
        /// Traces the borders of the non-zero regions (8-connected) by border following. External
        /// gives the outermost outer borders; Ccomp gives every outer border at the top level with
        /// its holes as children. hierarchy gets four ints per contour: next, previous, first child
        /// and parent (-1: none). ChainApproxSimple keeps only the ends of straight runs.
        /// </summary>
        public static void FindContours(IInputOutputArray image, VectorOfVectorOfPoint contours, IOutputArray hierarchy, RetrType mode, ChainApproxMethod method)
        {
            Mat src = Mat.Of(image);
            int rows = src.Rows, cols = src.Cols, w = cols + 2;
            // Only the first channel of each pixel is tested, whatever the channel count or
            // element type; OpenCV's findContours requires an 8-bit single-channel image (or
            // 32-bit signed for Ccomp and FloodFill) and rejects others.
            double[] v = src.Read();
            int cn = src.NumberOfChannels;
            var f = new int[(rows + 2) * w];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                    if (v[(r * cols + c) * cn] != 0) f[(r + 1) * w + c + 1] = 1;

            // Border 1 is the frame, a hole border.
            var isHole = new List<bool> { false, true };
            var parent = new List<int> { 0, 0 };
            var points = new List<List<Point>> { null, null };
            int nbd = 1;
            for (int i = 1; i <= rows; i++)
            {
                int lnbd = 1;
                for (int j = 1; j <= cols; j++)
                {
                    int p = i * w + j, fij = f[p];
                    bool outer = fij == 1 && f[p - 1] == 0, hole = !outer && fij >= 1 && f[p + 1] == 0;
                    if (outer || hole)
                    {
                        if (hole && fij > 1) lnbd = fij;
                        nbd++;
                        isHole.Add(hole);
                        parent.Add(isHole[lnbd] == hole ? parent[lnbd] : lnbd);
                        points.Add(Follow(f, w, i, j, outer ? 4 : 0, nbd));
                    }
                    if (f[p] != 1 && f[p] != 0) lnbd = Math.Abs(f[p]);
                }
            }

            // Pick the contours of the mode and renumber them.
            var index = new int[nbd + 1];
            var kept = new List<int>();
            for (int b = 2; b <= nbd; b++)
            {
                bool keep = mode == RetrType.External ? !isHole[b] && parent[b] == 1 : true;
                index[b] = keep ? kept.Count : -1;
                if (keep) kept.Add(b);
            }
            contours.Items.Clear();
            var h = new int[kept.Count * 4];
            var last = new Dictionary<int, int>();
            for (int k = 0; k < kept.Count; k++)
            {
                int b = kept[k];
                List<Point> pts = method == ChainApproxMethod.ChainApproxSimple ? Simplify(points[b]) : points[b];
                contours.Items.Add(new VectorOfPoint(pts.ToArray()));
                int par = isHole[b] ? index[parent[b]] : -1;
                h[k * 4] = -1; h[k * 4 + 1] = -1; h[k * 4 + 2] = -1; h[k * 4 + 3] = par;
                if (last.TryGetValue(par, out int prev)) { h[prev * 4] = k; h[k * 4 + 1] = prev; }
                else if (par >= 0) h[par * 4 + 2] = k;
                last[par] = k;
            }
            var hm = new Mat(kept.Count == 0 ? 0 : 1, kept.Count, DepthType.Cv32S, 4);
            hm.SetTo(h);
            Mat.Of(hierarchy).Assign(hm.Rows, hm.Cols, 4, DepthType.Cv32S, hm.Read());
        }

        /// <summary>Follows one border from (i, j), marking it with nbd; start is the direction of the zero neighbour.</summary>
        private static List<Point> Follow(int[] f, int w, int i, int j, int start, int nbd)
        {
            var pts = new List<Point>();
            int p0 = i * w + j, d1 = -1;
            for (int k = 0; k < 8; k++)
            {
                int d = ((start - k) % 8 + 8) % 8;
                if (f[p0 + Dr[d] * w + Dc[d]] != 0) { d1 = d; break; }
            }
            if (d1 < 0)
            {
                f[p0] = -nbd;
                pts.Add(new Point(j - 1, i - 1));
                return pts;
            }
            int p1 = p0 + Dr[d1] * w + Dc[d1], p3 = p0, from = d1;
            while (true)
            {
                pts.Add(new Point(p3 % w - 1, p3 / w - 1));
                bool eastZero = false;
                int d4 = from, p4 = p3;
                for (int k = 1; k <= 8; k++)
                {
                    d4 = (from + k) % 8;
                    p4 = p3 + Dr[d4] * w + Dc[d4];
                    if (f[p4] != 0) break;
                    if (d4 == 0) eastZero = true;
                }
                if (eastZero) f[p3] = -nbd;
                else if (f[p3] == 1) f[p3] = nbd;
                if (p4 == p0 && p3 == p1) return pts;
                // The next search around p4 starts after the direction back to p3.
                from = (d4 + 4) % 8;
                p3 = p4;
            }
        }

        private static List<Point> Simplify(List<Point> pts)
        {
            if (pts.Count < 3) return pts;
            var result = new List<Point>();
            for (int k = 0; k < pts.Count; k++)
            {
                Point a = pts[(k + pts.Count - 1) % pts.Count], b = pts[k], c = pts[(k + 1) % pts.Count];
                if (b.X - a.X != c.X - b.X || b.Y - a.Y != c.Y - b.Y) result.Add(b);
            }
            return result.Count == 0 ? pts : result;
        }

        /// <summary>
        /// Numbers the 8-connected regions of non-zero pixels 1, 2, ... in the order their first
        /// pixel is met row by row; background is 0. Returns the number of labels with background.
        /// </summary>
        public static int ConnectedComponents(IInputArray image, IOutputArray labels)
        {
            Mat src = Mat.Of(image);
            int rows = src.Rows, cols = src.Cols, cn = src.NumberOfChannels;
            // Any element type and channel count are accepted, testing only channel 0 of each
            // pixel; OpenCV's connectedComponents requires an 8-bit single-channel image.
            double[] v = src.Read();
            var lab = new double[rows * cols];
            var stack = new Stack<int>();
            int next = 0;
            for (int s = 0; s < lab.Length; s++)
            {
                if (v[s * cn] == 0 || lab[s] != 0) continue;
                lab[s] = ++next;
                stack.Push(s);
                while (stack.Count > 0)
                {
                    int p = stack.Pop(), r = p / cols, c = p % cols;
                    for (int d = 0; d < 8; d++)
                    {
                        int rr = r + Dr[d], cc = c + Dc[d], q = rr * cols + cc;
                        if (rr < 0 || cc < 0 || rr >= rows || cc >= cols || v[q * cn] == 0 || lab[q] != 0) continue;
                        lab[q] = next;
                        stack.Push(q);
                    }
                }
            }
            Mat.Of(labels).Assign(rows, cols, 1, DepthType.Cv32S, lab);
            return next + 1;
        }

        /// <summary>
        /// Clusters the samples (the elements of a one-row array, else its rows) into k groups and
        /// writes each sample's group 0..k-1 to bestLabels. Each attempt starts from random samples
        /// or k-means++ seeds and stops after MaxIter rounds or when no centre moves more than
        /// Epsilon; the attempt with the least sum of squared distances (returned) wins.
        /// </summary>
        public static double Kmeans(IInputArray data, int k, IOutputArray bestLabels, MCvTermCriteria termcrit, int attempts, KMeansInitType flags, IOutputArray centers = null)
        {
            // This stub reads samples of any element type as doubles; OpenCV's kmeans requires
            // 32-bit float samples and fails its assertion on other types.
            Mat d = Mat.Of(data);
            double[] v = d.Read();
            int n = d.Rows == 1 ? d.Cols : d.Rows, dims = v.Length / Math.Max(1, n);
            // An out-of-range k throws ArgumentException here, where OpenCV fails an assertion,
            // which Emgu surfaces as a CvException.
            if (k < 1 || k > n) throw new ArgumentException("k must lie between 1 and the number of samples");
            // A new generator with a fixed seed on every call makes repeated calls on the same
            // data give the same clusters; OpenCV draws from its shared thread RNG, whose state
            // carries over from call to call.
            var rng = new Random(12345);
            int maxIter = termcrit.Type.HasFlag(TermCritType.Iter) ? Math.Max(1, termcrit.MaxIter) : 100;
            double eps = termcrit.Type.HasFlag(TermCritType.Eps) ? termcrit.Epsilon : 0;
            double best = double.MaxValue;
            int[] bestLab = null;
            double[] bestCenters = null;
            var lab = new int[n];
            for (int attempt = 0; attempt < Math.Max(1, attempts); attempt++)
            {
                double[] ctr = flags == KMeansInitType.PPCenters ? SeedPlusPlus(v, n, dims, k, rng) : SeedRandom(v, n, dims, k, rng);
                double compact = 0;
                for (int it = 0; it < maxIter; it++)
                {
                    compact = 0;
                    for (int s = 0; s < n; s++)
                    {
                        double bd = double.MaxValue;
                        for (int c = 0; c < k; c++)
                        {
                            double dist = Dist2(v, s * dims, ctr, c * dims, dims);
                            if (dist < bd) { bd = dist; lab[s] = c; }
                        }
                        compact += bd;
                    }
                    var sum = new double[k * dims];
                    var count = new int[k];
                    for (int s = 0; s < n; s++)
                    {
                        count[lab[s]]++;
                        for (int j = 0; j < dims; j++) sum[lab[s] * dims + j] += v[s * dims + j];
                    }
                    double moved = 0;
                    for (int c = 0; c < k; c++)
                    {
                        // An empty group takes the sample farthest from its centre.
                        if (count[c] == 0)
                        {
                            int far = 0; double fd = -1;
                            for (int s = 0; s < n; s++)
                            {
                                double dist = Dist2(v, s * dims, ctr, lab[s] * dims, dims);
                                if (dist > fd) { fd = dist; far = s; }
                            }
                            for (int j = 0; j < dims; j++) sum[c * dims + j] = v[far * dims + j];
                            count[c] = 1;
                        }
                        for (int j = 0; j < dims; j++) sum[c * dims + j] /= count[c];
                        moved = Math.Max(moved, Dist2(sum, c * dims, ctr, c * dims, dims));
                    }
                    ctr = sum;
                    if (moved <= eps * eps) break;
                }
                if (compact < best)
                {
                    best = compact;
                    bestLab = (int[])lab.Clone();
                    bestCenters = ctr;
                }
            }
            Mat bl = Mat.Of(bestLabels);
            bool fits = bl.Rows * bl.Cols == n && bl.NumberOfChannels == 1;
            bl.Assign(fits ? bl.Rows : n, fits ? bl.Cols : 1, 1, DepthType.Cv32S, bestLab.Select(x => (double)x).ToArray());
            Mat.Of(centers)?.Assign(k, dims, 1, DepthType.Cv32F, bestCenters);
            return best;
        }

        private static double Dist2(double[] a, int ia, double[] b, int ib, int dims)
        {
            double s = 0;
            for (int j = 0; j < dims; j++) { double t = a[ia + j] - b[ib + j]; s += t * t; }
            return s;
        }

        private static double[] SeedRandom(double[] v, int n, int dims, int k, Random rng)
        {
            var ctr = new double[k * dims];
            for (int c = 0; c < k; c++) Array.Copy(v, rng.Next(n) * dims, ctr, c * dims, dims);
            return ctr;
        }

        /// <summary>k-means++: each next seed is a sample drawn with probability by its squared distance to the nearest seed.</summary>
        private static double[] SeedPlusPlus(double[] v, int n, int dims, int k, Random rng)
        {
            var ctr = new double[k * dims];
            Array.Copy(v, rng.Next(n) * dims, ctr, 0, dims);
            var near = new double[n];
            for (int s = 0; s < n; s++) near[s] = Dist2(v, s * dims, ctr, 0, dims);
            for (int c = 1; c < k; c++)
            {
                double total = near.Sum(), pick = rng.NextDouble() * total;
                int chosen = rng.Next(n);
                for (int s = 0; s < n && total > 0; s++)
                {
                    pick -= near[s];
                    if (pick <= 0) { chosen = s; break; }
                }
                Array.Copy(v, chosen * dims, ctr, c * dims, dims);
                for (int s = 0; s < n; s++) near[s] = Math.Min(near[s], Dist2(v, s * dims, ctr, c * dims, dims));
            }
            return ctr;
        }

        /// <summary>
        /// Canny edges (255) as 8-bit: Sobel gradients of the given aperture (the strongest channel
        /// per pixel), thinned to local maxima, kept above the higher threshold and where connected
        /// to such pixels above the lower one. l2Gradient measures the gradient as sqrt(dx² + dy²)
        /// instead of |dx| + |dy|.
        /// </summary>
        public static void Canny(IInputArray image, IOutputArray edges, double threshold1, double threshold2, int apertureSize = 3, bool l2Gradient = false)
        {
            Mat src = Mat.Of(image);
            int rows = src.Rows, cols = src.Cols, cn = src.NumberOfChannels;
            // Any aperture size and any element type are accepted here; OpenCV's Canny asserts an
            // odd aperture from 3 to 7 and an 8-bit source.
            double[] v = src.Read(), smooth = Binomial(apertureSize), deriv = Derivative(apertureSize);
            double[] gx = Filters.Separable(v, rows, cols, cn, deriv, smooth), gy = Filters.Separable(v, rows, cols, cn, smooth, deriv);
            var dx = new double[rows * cols];
            var dy = new double[rows * cols];
            var mag = new double[rows * cols];
            for (int p = 0; p < mag.Length; p++)
                for (int c = 0; c < cn; c++)
                {
                    double x = gx[p * cn + c], y = gy[p * cn + c];
                    double m = l2Gradient ? Math.Sqrt(x * x + y * y) : Math.Abs(x) + Math.Abs(y);
                    if (c == 0 || m > mag[p]) { mag[p] = m; dx[p] = x; dy[p] = y; }
                }
            double low = Math.Min(threshold1, threshold2), high = Math.Max(threshold1, threshold2);
            // 0: no edge, 1: candidate above low, 2: edge.
            var state = new byte[mag.Length];
            var stack = new Stack<int>();
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    int p = r * cols + c;
                    if (mag[p] <= low) continue;
                    double angle = Math.Atan2(dy[p], dx[p]) * 180 / Math.PI;
                    if (angle < 0) angle += 180;
                    int dc = angle < 22.5 || angle >= 157.5 ? 1 : angle < 67.5 ? 1 : angle < 112.5 ? 0 : -1;
                    int dr = angle < 22.5 || angle >= 157.5 ? 0 : 1;
                    double a = Mag(mag, rows, cols, r - dr, c - dc), b = Mag(mag, rows, cols, r + dr, c + dc);
                    if (mag[p] > a && mag[p] >= b)
                    {
                        state[p] = 1;
                        if (mag[p] > high) { state[p] = 2; stack.Push(p); }
                    }
                }
            while (stack.Count > 0)
            {
                int p = stack.Pop(), r = p / cols, c = p % cols;
                for (int d = 0; d < 8; d++)
                {
                    int rr = r + Dr[d], cc = c + Dc[d];
                    if (rr < 0 || cc < 0 || rr >= rows || cc >= cols || state[rr * cols + cc] != 1) continue;
                    state[rr * cols + cc] = 2;
                    stack.Push(rr * cols + cc);
                }
            }
            Mat.Of(edges).Assign(rows, cols, 1, DepthType.Cv8U, state.Select(s => s == 2 ? 255.0 : 0).ToArray());
        }

        private static double Mag(double[] mag, int rows, int cols, int r, int c)
            => r < 0 || c < 0 || r >= rows || c >= cols ? 0 : mag[r * cols + c];

        private static double[] Binomial(int n)
        {
            var k = new double[n];
            k[0] = 1;
            for (int i = 1; i < n; i++)
                for (int j = i; j > 0; j--) k[j] += k[j - 1];
            return k;
        }

        private static double[] Derivative(int n)
        {
            double[] b = Binomial(n - 2);
            var k = new double[n];
            for (int i = 0; i < b.Length; i++) { k[i] -= b[i]; k[i + 2] += b[i]; }
            return k;
        }
    }
}
