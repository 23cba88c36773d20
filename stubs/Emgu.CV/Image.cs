// Stand-in for Emgu.CV: Image<TColor, TDepth>, a typed image over a Mat, with the members the callers use.
using System.Drawing.Drawing2D;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    /// <summary>
    /// Height x Width pixels of TColor (its Dimension channels) with TDepth elements, kept in
    /// Data [row, column, channel]. With an ROI set, the Image works on that region only.
    /// </summary>
    public class Image<TColor, TDepth> : IInputOutputArray where TColor : struct, IColor where TDepth : new()
    {
        private static readonly int Channels = new TColor().Dimension;
        private static readonly DepthType ElemDepth = Mat.DepthOf(typeof(TDepth));
        private readonly Mat _mat;
        private Rectangle _roi;

        public Image(int width, int height) : this(new TDepth[height, width, Channels]) { }

        public Image(int width, int height, TColor value) : this(width, height) { Mat.SetTo(value.MCvScalar); }

        public Image(Size size) : this(size.Width, size.Height) { }

        /// <summary>Wraps data [row, column, channel]; the image and the array share the pixels.</summary>
        public Image(TDepth[,,] data)
        {
            if (data.GetLength(2) != Channels) throw new ArgumentException($"{typeof(TColor).Name} needs {Channels} channels");
            _mat = new Mat(data, data.GetLength(0), data.GetLength(1), ElemDepth, Channels) { FixedType = true, ColorType = typeof(TColor) };
        }

        /// <summary>One gray image per channel, in channel order.</summary>
        public Image(Image<Gray, TDepth>[] channels) : this(channels[0].Width, channels[0].Height)
        {
            if (channels.Length != Channels) throw new ArgumentException($"{typeof(TColor).Name} needs {Channels} channels");
            int n = Width * Height;
            var v = new double[n * Channels];
            for (int c = 0; c < Channels; c++)
            {
                double[] ch = channels[c].Mat.Read();
                for (int i = 0; i < n; i++) v[i * Channels + c] = ch[i];
            }
            Mat.Write(v);
        }

        /// <summary>The pixels of src converted to this type (see Mat.ToImage).</summary>
        internal Image(Mat src) : this(src.Cols, src.Rows)
        {
            Mat.Write(ColorMap.Convert(src.Read(), src.Rows * src.Cols, src.ColorType, src.NumberOfChannels, typeof(TColor), Channels, Mat.MaxOf(ElemDepth)));
        }

        public TDepth[,,] Data => (TDepth[,,])_mat.Storage;

        /// <summary>The pixels of the ROI row by row, each row padded with zeros to a multiple of 4 bytes.</summary>
        public byte[] Bytes
        {
            get
            {
                byte[] raw = Mat.GetRawData();
                int rowLen = raw.Length / Math.Max(1, Height), stride = (rowLen + 3) / 4 * 4;
                var bytes = new byte[stride * Height];
                for (int r = 0; r < Height; r++) Buffer.BlockCopy(raw, r * rowLen, bytes, r * stride, rowLen);
                return bytes;
            }
        }

        /// <summary>The pixels (of the ROI) as a Mat sharing them.</summary>
        public Mat Mat => _roi.IsEmpty ? _mat : new Mat(_mat, _roi) { FixedType = true };

        /// <summary>The region the image works on; Rectangle.Empty means the whole image.</summary>
        public Rectangle ROI
        {
            get => _roi.IsEmpty ? new Rectangle(0, 0, _mat.Cols, _mat.Rows) : _roi;
            set => _roi = value.IsEmpty ? Rectangle.Empty : Rectangle.Intersect(value, new Rectangle(0, 0, _mat.Cols, _mat.Rows));
        }

        public Size Size => ROI.Size;
        public int Width => ROI.Width;
        public int Height => ROI.Height;
        public int NumberOfChannels => Channels;

        public InputArray GetInputArray() => new InputArray(Mat);


        private Image<TColor, TDepth> With(double[] v)
        {
            var img = new Image<TColor, TDepth>(Width, Height);
            img.Mat.Write(v);
            return img;
        }

        private static double[] Scalar(TColor c) => c.MCvScalar.ToArray();

        public Image<TOtherColor, TOtherDepth> Convert<TOtherColor, TOtherDepth>()
            where TOtherColor : struct, IColor where TOtherDepth : new()
            => new Image<TOtherColor, TOtherDepth>(Mat);

        public Image<Gray, TDepth>[] Split()
        {
            Mat[] mats = Mat.Split();
            var result = new Image<Gray, TDepth>[mats.Length];
            for (int c = 0; c < mats.Length; c++) result[c] = new Image<Gray, TDepth>(mats[c]);
            return result;
        }

        public Image<TColor, TDepth> Resize(int width, int height, Inter interpolationType)
        {
            var img = new Image<TColor, TDepth>(width, height);
            img.Mat.Write(Filters.Resize(Mat.Read(), Height, Width, Channels, height, width, interpolationType));
            return img;
        }

        /// <summary>Each channel: maxValue where the pixel is above threshold, else 0.</summary>
        public Image<TColor, TDepth> ThresholdBinary(TColor threshold, TColor maxValue)
        {
            double[] v = Mat.Read(), t = Scalar(threshold), m = Scalar(maxValue);
            for (int i = 0; i < v.Length; i++) v[i] = v[i] > t[i % Channels] ? m[i % Channels] : 0;
            return With(v);
        }

        /// <summary>A copy; with a mask, pixels where the mask is 0 are 0.</summary>
        public Image<TColor, TDepth> Copy(Image<Gray, byte> mask)
        {
            var img = new Image<TColor, TDepth>(Width, Height);
            Copy(img, mask);
            return img;
        }

        /// <summary>Copies the pixels where mask is non-zero (all with no mask) into dest.</summary>
        public void Copy(Image<TColor, TDepth> dest, Image<Gray, byte> mask) => Mat.CopyTo(dest.Mat, mask?.Mat);

        /// <summary>A closed polygon; thickness below 0 fills it.</summary>
        public void Draw(Point[] contour, TColor color, int thickness)
            => Shapes.Paint(Mat, Scalar(color), thickness, false, Shapes.Bounds(contour), g => Shapes.Polygon(g, contour, true, thickness));

        public void DrawPolyline(Point[] pts, bool isClosed, TColor color, int thickness)
            => Shapes.Paint(Mat, Scalar(color), thickness, false, Shapes.Bounds(pts), g => Shapes.Polygon(g, pts, isClosed, thickness));

        /// <summary>A circle outline of the given thickness; below 0 fills it.</summary>
        public void Draw(CircleF circle, TColor color, int thickness, LineType lineType = LineType.EightConnected)
            => Shapes.Circle(Mat, circle.Center, circle.Radius, Scalar(color), thickness, lineType == LineType.AntiAlias);

        public void Draw(Cross2DF cross, TColor color, int thickness)
        {
            PointF c = cross.Center;
            float w = cross.Size.Width / 2, h = cross.Size.Height / 2;
            Draw(new LineSegment2DF { P1 = new PointF(c.X - w, c.Y), P2 = new PointF(c.X + w, c.Y) }, color, thickness);
            Draw(new LineSegment2DF { P1 = new PointF(c.X, c.Y - h), P2 = new PointF(c.X, c.Y + h) }, color, thickness);
        }

        public void Draw(LineSegment2DF line, TColor color, int thickness)
        {
            var pts = new[] { line.P1, line.P2 };
            Shapes.Paint(Mat, Scalar(color), thickness, false, Shapes.Bounds(pts), g => g.DrawLine(Shapes.Pen(thickness), line.P1, line.P2));
        }

        /// <summary>Gaussian blur; a sigma of 0 or less follows from the kernel size.</summary>
        public Image<TColor, TDepth> SmoothGaussian(int kernelWidth, int kernelHeight, double sigma1, double sigma2)
            => With(Filters.Separable(Mat.Read(), Height, Width, Channels, Filters.Gaussian(kernelWidth, sigma1), Filters.Gaussian(kernelHeight, sigma2 > 0 ? sigma2 : sigma1)));

        /// <summary>Box blur over width x height; unscaled it sums instead of averaging.</summary>
        public Image<TColor, TDepth> SmoothBlur(int width, int height, bool scale)
            => With(Filters.Separable(Mat.Read(), Height, Width, Channels, Filters.Box(width, scale), Filters.Box(height, scale)));

        /// <summary>Fills each channel with uniform random values in [floorValue, ceilingValue).</summary>
        public void SetRandUniform(MCvScalar floorValue, MCvScalar ceilingValue)
        {
            double[] lo = floorValue.ToArray(), hi = ceilingValue.ToArray();
            var v = new double[Width * Height * Channels];
            lock (Filters.Random)
                for (int i = 0; i < v.Length; i++)
                    v[i] = lo[i % Channels] + Filters.Random.NextDouble() * (hi[i % Channels] - lo[i % Channels]);
            Mat.Write(v);
        }

        /// <summary>Element-wise product.</summary>
        public Image<TColor, TDepth> Mul(Image<TColor, TDepth> img2)
        {
            double[] a = Mat.Read(), b = img2.Mat.Read();
            for (int i = 0; i < a.Length; i++) a[i] *= b[i];
            return With(a);
        }

        /// <summary>this * alpha + img2 * beta + gamma.</summary>
        public Image<TColor, TDepth> AddWeighted(Image<TColor, TDepth> img2, double alpha, double beta, double gamma)
        {
            double[] a = Mat.Read(), b = img2.Mat.Read();
            for (int i = 0; i < a.Length; i++) a[i] = a[i] * alpha + b[i] * beta + gamma;
            return With(a);
        }

        public Bitmap ToBitmap() => Mat.ToBitmap();

        /// <summary>value minus each element (every channel), saturated.</summary>
        public static Image<TColor, TDepth> operator -(double value, Image<TColor, TDepth> image)
            => image.With(image.Mat.Read().Select(v => value - v).ToArray());
    }

    /// <summary>Converts pixels between gray (one channel) and colour orders, with alpha where there is one.</summary>
    internal static class ColorMap
    {
        /// <summary>Positions of red, green, blue and alpha (-1: none) in a pixel of type t.</summary>
        private static int[] Order(Type t, int cn, Type other)
        {
            if (t == typeof(Bgr)) return new[] { 2, 1, 0, -1 };
            if (t == typeof(Rgb)) return new[] { 0, 1, 2, -1 };
            if (t == typeof(Rgba)) return new[] { 0, 1, 2, 3 };
            if (cn < 3) throw new NotSupportedException($"cannot convert {cn} channels of {t?.Name ?? "a Mat"} to colour");
            // A plain Mat has no colour order of its own: it is taken in the other side's order.
            int[] o = other == typeof(Bgr) ? new[] { 2, 1, 0, -1 } : new[] { 0, 1, 2, -1 };
            if (cn == 4) o[3] = 3;
            return o;
        }

        private static bool IsColor(Type t) => t == typeof(Bgr) || t == typeof(Rgb) || t == typeof(Rgba);

        internal static double[] Convert(double[] s, int pixels, Type from, int scn, Type to, int dcn, double alpha)
        {
            bool swap = IsColor(from) && IsColor(to) && (from == typeof(Bgr)) != (to == typeof(Bgr));
            if (scn == dcn && !swap) return s;
            if (scn == 2 || dcn == 2) throw new NotSupportedException("two-channel pixels convert only to their own type");
            int[] fo = scn == 1 ? null : Order(from, scn, to), tor = dcn == 1 ? null : Order(to, dcn, from);
            var d = new double[pixels * dcn];
            for (int p = 0; p < pixels; p++)
            {
                double r, g, b, a = alpha;
                if (fo == null) r = g = b = s[p];
                else
                {
                    r = s[p * scn + fo[0]]; g = s[p * scn + fo[1]]; b = s[p * scn + fo[2]];
                    if (fo[3] >= 0) a = s[p * scn + fo[3]];
                }
                if (tor == null) d[p] = 0.299 * r + 0.587 * g + 0.114 * b;
                else
                {
                    d[p * dcn + tor[0]] = r; d[p * dcn + tor[1]] = g; d[p * dcn + tor[2]] = b;
                    if (tor[3] >= 0) d[p * dcn + tor[3]] = a;
                }
            }
            return d;
        }
    }

    /// <summary>Draws shapes into a Mat with GDI+ on a canvas covering only the shape.</summary>
    internal static class Shapes
    {
        internal static Pen Pen(int thickness) => new Pen(Color.White, Math.Max(1, thickness)) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round };

        internal static Rectangle Bounds(IEnumerable<PointF> pts)
        {
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (PointF p in pts) { x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y); x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y); }
            return x0 > x1 ? Rectangle.Empty : Rectangle.FromLTRB((int)Math.Floor(x0), (int)Math.Floor(y0), (int)Math.Ceiling(x1) + 1, (int)Math.Ceiling(y1) + 1);
        }

        internal static Rectangle Bounds(Point[] pts) => Bounds(pts.Select(p => (PointF)p));

        internal static void Polygon(Graphics g, Point[] pts, bool closed, int thickness)
        {
            if (pts.Length == 1) g.FillRectangle(Brushes.White, pts[0].X, pts[0].Y, 1, 1);
            else if (thickness < 0 && pts.Length > 2)
            {
                g.FillPolygon(Brushes.White, pts);
                g.DrawPolygon(Pens.White, pts);
            }
            else if (pts.Length > 1)
            {
                if (closed) g.DrawPolygon(Pen(thickness), pts); else g.DrawLines(Pen(thickness), pts);
            }
        }

        internal static void Circle(Mat img, PointF c, float r, double[] color, int thickness, bool antiAlias)
        {
            var box = new RectangleF(c.X - r, c.Y - r, 2 * r, 2 * r);
            Paint(img, color, thickness, antiAlias, Bounds(new[] { box.Location, new PointF(box.Right, box.Bottom) }), g =>
            {
                if (thickness < 0) g.FillEllipse(Brushes.White, box);
                else g.DrawEllipse(Pen(thickness), box);
            });
        }

        /// <summary>
        /// Runs draw (in image pixel coordinates, white on black) and blends color into img by the
        /// drawn coverage: fully where drawn, partly on anti-aliased edges.
        /// </summary>
        internal static void Paint(Mat img, double[] color, int thickness, bool antiAlias, Rectangle bounds, Action<Graphics> draw)
        {
            int grow = Math.Max(1, thickness) / 2 + 2;
            bounds.Inflate(grow, grow);
            bounds.Intersect(new Rectangle(0, 0, img.Cols, img.Rows));
            if (bounds.Width <= 0 || bounds.Height <= 0) return;
            using var bmp = new Bitmap(bounds.Width, bounds.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Black);
                g.SmoothingMode = antiAlias ? SmoothingMode.AntiAlias : SmoothingMode.None;
                g.TranslateTransform(-bounds.X, -bounds.Y);
                draw(g);
            }
            var view = new Mat(img, bounds);
            double[] v = view.Read();
            int cn = img.NumberOfChannels;
            var bd = bmp.LockBits(new Rectangle(0, 0, bounds.Width, bounds.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);
            var px = new byte[bd.Stride * bounds.Height];
            System.Runtime.InteropServices.Marshal.Copy(bd.Scan0, px, 0, px.Length);
            bmp.UnlockBits(bd);
            for (int y = 0; y < bounds.Height; y++)
                for (int x = 0; x < bounds.Width; x++)
                {
                    double cover = px[y * bd.Stride + x * 4 + 2] / 255.0;
                    if (cover == 0) continue;
                    int p = (y * bounds.Width + x) * cn;
                    for (int c = 0; c < cn; c++)
                        v[p + c] = v[p + c] * (1 - cover) + (c < color.Length ? color[c] : 0) * cover;
                }
            view.Write(v);
        }
    }
}
