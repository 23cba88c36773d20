// Stand-in for Emgu.CV: CvInvoke, the image functions the callers call, computed in managed code.
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace Emgu.CV
{
    /// <summary>
    /// Element-wise functions take arrays of one size. A scalar, or a one-channel array next to a
    /// multi-channel one, applies to every channel. Results are rounded and saturated to the
    /// output type: the source type unless dtype names another, or the type of an Image or Matrix
    /// output.
    /// </summary>
    public static partial class CvInvoke
    {
        #region element-wise

        /// <summary>The values of x spread to the shape of like (rows x cols x cn).</summary>
        private static double[] Expand(InputArray x, int pixels, int cn)
        {
            var r = new double[pixels * cn];
            if (x.Mat == null)
            {
                double[] s = x.Scalar;
                for (int i = 0; i < r.Length; i++) r[i] = s.Length == 1 ? s[0] : i % cn < s.Length ? s[i % cn] : 0;
                return r;
            }
            double[] v = x.Mat.Read();
            int xcn = x.Mat.NumberOfChannels;
            if (xcn == cn) return v;
            if (xcn != 1) throw new ArgumentException($"arrays of {xcn} and {cn} channels do not match");
            for (int i = 0; i < r.Length; i++) r[i] = v[i / cn];
            return r;
        }

        private static void Binary(IInputArray src1, IInputArray src2, IOutputArray dst, IInputArray mask, DepthType dtype, Func<double, double, double> f)
        {
            InputArray a = src1.GetInputArray(), b = src2.GetInputArray();
            Mat shape = a.Mat ?? b.Mat;
            if (a.Mat != null && b.Mat != null && a.Mat.Size != b.Mat.Size)
                throw new ArgumentException($"array sizes differ: {a.Mat.Size} and {b.Mat.Size}");
            int cn = Math.Max(a.Mat?.NumberOfChannels ?? 1, b.Mat?.NumberOfChannels ?? 1), pixels = shape.Rows * shape.Cols;
            double[] va = Expand(a, pixels, cn), vb = Expand(b, pixels, cn);
            var r = new double[va.Length];
            for (int i = 0; i < r.Length; i++) r[i] = f(va[i], vb[i]);
            Store(dst, shape.Rows, shape.Cols, cn, dtype == DepthType.Default ? shape.Depth : dtype, r, mask);
        }

        private static void Unary(IInputArray src, IOutputArray dst, Func<double, double> f)
        {
            Mat s = Mat.Of(src);
            double[] v = s.Read();
            for (int i = 0; i < v.Length; i++) v[i] = f(v[i]);
            Store(dst, s.Rows, s.Cols, s.NumberOfChannels, s.Depth, v, null);
        }

        /// <summary>Writes the result; with a mask only where the mask is non-zero.</summary>
        private static void Store(IOutputArray dst, int rows, int cols, int cn, DepthType depth, double[] r, IInputArray mask)
        {
            Mat d = Mat.Of(dst);
            if (mask != null)
            {
                bool fresh = d.Rows != rows || d.Cols != cols || d.NumberOfChannels != cn;
                d.Fit(rows, cols, cn, depth);
                double[] old = fresh ? new double[r.Length] : d.Read(), m = Mat.Of(mask).Read();
                for (int i = 0; i < r.Length; i++)
                    if (m[i / cn] == 0) r[i] = old[i];
            }
            d.Assign(rows, cols, cn, depth, r);
        }

        public static void Add(IInputArray src1, IInputArray src2, IOutputArray dst, IInputArray mask = null, DepthType dtype = DepthType.Default)
            => Binary(src1, src2, dst, mask, dtype, (a, b) => a + b);

        public static void Subtract(IInputArray src1, IInputArray src2, IOutputArray dst, IInputArray mask = null, DepthType dtype = DepthType.Default)
            => Binary(src1, src2, dst, mask, dtype, (a, b) => a - b);

        /// <summary>dst = scale * src1 * src2.</summary>
        public static void Multiply(IInputArray src1, IInputArray src2, IOutputArray dst, double scale = 1, DepthType dtype = DepthType.Default)
            => Binary(src1, src2, dst, null, dtype, (a, b) => scale * a * b);

        /// <summary>dst = scale * src1 / src2, and 0 where src2 is 0.</summary>
        public static void Divide(IInputArray src1, IInputArray src2, IOutputArray dst, double scale = 1, DepthType dtype = DepthType.Default)
            => Binary(src1, src2, dst, null, dtype, (a, b) => b == 0 ? 0 : scale * a / b);

        public static void Min(IInputArray src1, IInputArray src2, IOutputArray dst)
            => Binary(src1, src2, dst, null, DepthType.Default, Math.Min);

        public static void Max(IInputArray src1, IInputArray src2, IOutputArray dst)
            => Binary(src1, src2, dst, null, DepthType.Default, Math.Max);

        /// <summary>dst is 255 where the comparison holds and 0 elsewhere, as 8-bit.</summary>
        public static void Compare(IInputArray src1, IInputArray src2, IOutputArray dst, CmpType cmpOp)
            => Binary(src1, src2, dst, null, DepthType.Cv8U, (a, b) => a == b ? 255 : 0);

        /// <summary>Binary: maxValue above threshold, else 0; BinaryInv the other way round. Returns threshold.</summary>
        public static double Threshold(IInputArray src, IOutputArray dst, double threshold, double maxValue, ThresholdType thresholdType)
        {
            bool inv = thresholdType == ThresholdType.BinaryInv;
            Unary(src, dst, v => (v > threshold) != inv ? maxValue : 0);
            return threshold;
        }

        /// <summary>src to the given power; a fractional power is taken of the absolute value.</summary>
        public static void Pow(IInputArray src, double power, IOutputArray dst)
            => Unary(src, dst, v => Math.Pow(power == Math.Floor(power) ? v : Math.Abs(v), power));

        public static void Sqrt(IInputArray src, IOutputArray dst) => Unary(src, dst, Math.Sqrt);

        /// <summary>Natural logarithm.</summary>
        public static void Log(IInputArray src, IOutputArray dst) => Unary(src, dst, Math.Log);

        /// <summary>Per-channel average over the pixels where mask is non-zero (all pixels with no mask).</summary>
        public static MCvScalar Mean(IInputArray src, IInputArray mask = null)
        {
            Mat s = Mat.Of(src);
            double[] v = s.Read(), m = Mat.Of(mask)?.Read();
            int cn = s.NumberOfChannels, count = 0;
            var sum = new double[4];
            for (int p = 0; p < s.Rows * s.Cols; p++)
            {
                if (m != null && m[p] == 0) continue;
                count++;
                for (int c = 0; c < cn && c < 4; c++) sum[c] += v[p * cn + c];
            }
            return count == 0 ? new MCvScalar() : new MCvScalar(sum[0] / count, sum[1] / count, sum[2] / count, sum[3] / count);
        }

        /// <summary>Interleaves the channels of all arrays, in order, into dst.</summary>
        public static void Merge(VectorOfMat mv, IOutputArray dst)
        {
            Mat first = mv[0];
            int pixels = first.Rows * first.Cols, cn = 0;
            var parts = new List<(double[] v, int cn)>();
            for (int k = 0; k < mv.Size; k++)
            {
                if (mv[k].Size != first.Size) throw new ArgumentException("arrays to merge differ in size");
                parts.Add((mv[k].Read(), mv[k].NumberOfChannels));
                cn += mv[k].NumberOfChannels;
            }
            var r = new double[pixels * cn];
            for (int p = 0; p < pixels; p++)
            {
                int c = 0;
                foreach (var (v, pcn) in parts)
                    for (int j = 0; j < pcn; j++) r[p * cn + c++] = v[p * pcn + j];
            }
            Mat.Of(dst).Assign(first.Rows, first.Cols, cn, first.Depth, r);
        }

        #endregion

        #region filters and drawing

        /// <summary>Minimum over a 3 x 3 square, iterations times; only the default (null) element is supported.</summary>
        public static void Erode(IInputArray src, IOutputArray dst, IInputArray element, Point anchor, int iterations, BorderType borderType, MCvScalar borderValue)
            => Morph(src, dst, element, iterations, false);

        /// <summary>Maximum over a 3 x 3 square, iterations times; only the default (null) element is supported.</summary>
        public static void Dilate(IInputArray src, IOutputArray dst, IInputArray element, Point anchor, int iterations, BorderType borderType, MCvScalar borderValue)
            => Morph(src, dst, element, iterations, true);

        private static void Morph(IInputArray src, IOutputArray dst, IInputArray element, int iterations, bool max)
        {
            if (element != null) throw new NotSupportedException("only the default 3 x 3 element is supported");
            Mat s = Mat.Of(src);
            Mat.Of(dst).Assign(s.Rows, s.Cols, s.NumberOfChannels, s.Depth, Filters.Morph(s.Read(), s.Rows, s.Cols, s.NumberOfChannels, iterations, max));
        }

        /// <summary>Draws a circle outline of the given thickness; below 0 fills it.</summary>
        public static void Circle(IInputOutputArray img, Point center, int radius, MCvScalar color, int thickness = 1, LineType lineType = LineType.EightConnected)
            => Shapes.Circle(Mat.Of(img), center, radius, color.ToArray(), thickness, lineType == LineType.AntiAlias);

        #endregion
    }
}
