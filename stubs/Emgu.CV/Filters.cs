// Stand-in for Emgu.CV: the pixel filters behind Image and CvInvoke (resize, separable blur, erode/dilate).
using Emgu.CV.CvEnum;

namespace Emgu.CV
{
    /// <summary>Works on interleaved pixel values as Mat.Read returns them.</summary>
    internal static class Filters
    {
        internal static readonly Random Random = new Random();

        /// <summary>Mirrors an index into 0..n-1 without repeating the edge (dcb|abcd|cba).</summary>
        internal static int Reflect101(int i, int n)
        {
            if (n == 1) return 0;
            while (i < 0 || i >= n) i = i < 0 ? -i : 2 * n - 2 - i;
            return i;
        }

        /// <summary>Nearest neighbour or bicubic (a = -0.75, edges repeated) resampling.</summary>
        internal static double[] Resize(double[] v, int rows, int cols, int cn, int newRows, int newCols, Inter inter)
        {
            var d = new double[newRows * newCols * cn];
            double sx = (double)cols / newCols, sy = (double)rows / newRows;
            if (inter == Inter.Nearest)
            {
                for (int y = 0; y < newRows; y++)
                {
                    int ry = Math.Min(rows - 1, (int)Math.Floor(y * sy));
                    for (int x = 0; x < newCols; x++)
                    {
                        int rx = Math.Min(cols - 1, (int)Math.Floor(x * sx));
                        for (int c = 0; c < cn; c++) d[(y * newCols + x) * cn + c] = v[(ry * cols + rx) * cn + c];
                    }
                }
                return d;
            }
            // Columns first into a rows x newCols buffer, then rows.
            var tmp = new double[rows * newCols * cn];
            for (int x = 0; x < newCols; x++)
            {
                Taps((x + 0.5) * sx - 0.5, cols, out int[] idx, out double[] w);
                for (int y = 0; y < rows; y++)
                    for (int c = 0; c < cn; c++)
                    {
                        double s = 0;
                        for (int k = 0; k < 4; k++) s += w[k] * v[(y * cols + idx[k]) * cn + c];
                        tmp[(y * newCols + x) * cn + c] = s;
                    }
            }
            for (int y = 0; y < newRows; y++)
            {
                Taps((y + 0.5) * sy - 0.5, rows, out int[] idx, out double[] w);
                for (int x = 0; x < newCols; x++)
                    for (int c = 0; c < cn; c++)
                    {
                        double s = 0;
                        for (int k = 0; k < 4; k++) s += w[k] * tmp[(idx[k] * newCols + x) * cn + c];
                        d[(y * newCols + x) * cn + c] = s;
                    }
            }
            return d;
        }

        private static void Taps(double pos, int n, out int[] idx, out double[] w)
        {
            int i0 = (int)Math.Floor(pos);
            double t = pos - i0;
            idx = new int[4]; w = new double[4];
            for (int k = 0; k < 4; k++)
            {
                idx[k] = Math.Max(0, Math.Min(n - 1, i0 - 1 + k));
                double x = Math.Abs(t - (k - 1));
                const double a = -0.75;
                w[k] = x <= 1 ? ((a + 2) * x - (a + 3)) * x * x + 1 : x < 2 ? ((a * x - 5 * a) * x + 8 * a) * x - 4 * a : 0;
            }
        }

        /// <summary>Normalised Gaussian of the given size; sigma 0 or less follows from the size.</summary>
        internal static double[] Gaussian(int size, double sigma)
        {
            // For a sigma of 0 or less and an odd size up to 7, OpenCV uses fixed tables, but this
            // stub always computes the weights from the formula. For example, size 3 gives sigma
            // 0.8 and weights of about 0.239, 0.522 and 0.239, where OpenCV uses 0.25, 0.5 and
            // 0.25.
            if (sigma <= 0) sigma = 0.3 * ((size - 1) * 0.5 - 1) + 0.8;
            // OpenCV derives the size as sigma times 6 plus 1 only for 8-bit images and as sigma
            // times 8 plus 1 for other depths; this stub uses 6 for every depth.
            if (size <= 0) size = Math.Max(1, (int)Math.Round(sigma * 6 + 1) | 1);
            var k = new double[size];
            double sum = 0, mid = (size - 1) / 2.0;
            for (int i = 0; i < size; i++) sum += k[i] = Math.Exp(-(i - mid) * (i - mid) / (2 * sigma * sigma));
            for (int i = 0; i < size; i++) k[i] /= sum;
            return k;
        }

        internal static double[] Box(int size, bool normalize)
        {
            var k = new double[Math.Max(1, size)];
            for (int i = 0; i < k.Length; i++) k[i] = normalize ? 1.0 / k.Length : 1;
            return k;
        }

        /// <summary>Convolves rows with kx and columns with ky, anchored at the kernel centre, edges mirrored.</summary>
        internal static double[] Separable(double[] v, int rows, int cols, int cn, double[] kx, double[] ky)
        {
            var tmp = new double[v.Length];
            int ax = kx.Length / 2, ay = ky.Length / 2;
            for (int y = 0; y < rows; y++)
                for (int x = 0; x < cols; x++)
                    for (int c = 0; c < cn; c++)
                    {
                        double s = 0;
                        for (int k = 0; k < kx.Length; k++) s += kx[k] * v[(y * cols + Reflect101(x + k - ax, cols)) * cn + c];
                        tmp[(y * cols + x) * cn + c] = s;
                    }
            var d = new double[v.Length];
            for (int y = 0; y < rows; y++)
                for (int x = 0; x < cols; x++)
                    for (int c = 0; c < cn; c++)
                    {
                        double s = 0;
                        for (int k = 0; k < ky.Length; k++) s += ky[k] * tmp[(Reflect101(y + k - ay, rows) * cols + x) * cn + c];
                        d[(y * cols + x) * cn + c] = s;
                    }
            return d;
        }

        /// <summary>
        /// Minimum (erode) or maximum (dilate) over the 3 x 3 neighbourhood, iterations times. The
        /// mirrored border adds no values beyond the image, so edge pixels see their inside neighbours.
        /// </summary>
        internal static double[] Morph(double[] v, int rows, int cols, int cn, int iterations, bool max)
        {
            for (int it = 0; it < iterations; it++)
            {
                var tmp = new double[v.Length];
                for (int pass = 0; pass < 2; pass++)
                {
                    for (int y = 0; y < rows; y++)
                        for (int x = 0; x < cols; x++)
                            for (int c = 0; c < cn; c++)
                            {
                                double best = v[(y * cols + x) * cn + c];
                                for (int k = -1; k <= 1; k += 2)
                                {
                                    int xx = pass == 0 ? x + k : x, yy = pass == 0 ? y : y + k;
                                    if (xx < 0 || yy < 0 || xx >= cols || yy >= rows) continue;
                                    double o = v[(yy * cols + xx) * cn + c];
                                    best = max ? Math.Max(best, o) : Math.Min(best, o);
                                }
                                tmp[(y * cols + x) * cn + c] = best;
                            }
                    (v, tmp) = (tmp, v);
                }
            }
            return v;
        }
    }
}
