// Stand-in for Emgu.CV: Mat, a managed n-channel array of one element type, with the members the callers use.
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    /// <summary>
    /// Rows x Cols pixels of NumberOfChannels interleaved elements. The elements live in a
    /// primitive array that views (ROI, rows, reshapes) share; Offset and Step, in elements, place
    /// this view in it.
    /// </summary>
    public class Mat : IInputOutputArray, IDisposable
    {
        internal Array Storage;
        internal int Offset;
        internal int Step;
        /// <summary>Pixel type of the Image that owns these pixels (null for a plain Mat).</summary>
        internal Type ColorType;
        /// <summary>Owned by an Image or Matrix: results are converted to its type instead of replacing it.</summary>
        internal bool FixedType;

        public Mat() : this(0, 0, DepthType.Cv8U, 1) { }

        public Mat(Size size, DepthType type, int channels) : this(size.Height, size.Width, type, channels) { }

        public Mat(int rows, int cols, DepthType type, int channels)
        {
            if (type == DepthType.Default) type = DepthType.Cv8U;
            Init(Array.CreateInstance(ElemType(type), rows * cols * channels), rows, cols, type, channels, 0, cols * channels);
        }

        /// <summary>A view of the region roi of mat; writing to it writes to mat.</summary>
        public Mat(Mat mat, Rectangle roi)
        {
            if (roi.X < 0 || roi.Y < 0 || roi.Right > mat.Cols || roi.Bottom > mat.Rows)
                throw new ArgumentOutOfRangeException(nameof(roi), "the region lies outside the array");
            Init(mat.Storage, roi.Height, roi.Width, mat.Depth, mat.NumberOfChannels,
                mat.Offset + roi.Y * mat.Step + roi.X * mat.NumberOfChannels, mat.Step);
            ColorType = mat.ColorType;
        }

        internal Mat(Array storage, int rows, int cols, DepthType depth, int channels)
        {
            Init(storage, rows, cols, depth, channels, 0, cols * channels);
        }

        private void Init(Array storage, int rows, int cols, DepthType depth, int channels, int offset, int step)
        {
            Storage = storage; Rows = rows; Cols = cols; Depth = depth; NumberOfChannels = channels;
            Offset = offset; Step = step;
        }

        /// <summary>Drops this view's hold on the elements; a disposed Mat must not be used again.</summary>
        public void Dispose() => Storage = null;

        public int Rows { get; private set; }
        public int Cols { get; private set; }
        public int Width => Cols;
        public int Height => Rows;
        public Size Size => new Size(Cols, Rows);
        public int NumberOfChannels { get; private set; }
        public DepthType Depth { get; private set; }
        internal int Length => Rows * Cols * NumberOfChannels;

        public InputArray GetInputArray() => new InputArray(this);


        #region element type

        internal static Type ElemType(DepthType depth) => depth switch
        {
            DepthType.Cv8U => typeof(byte),
            DepthType.Cv8S => typeof(sbyte),
            DepthType.Cv16U => typeof(ushort),
            DepthType.Cv16S => typeof(short),
            DepthType.Cv32S => typeof(int),
            DepthType.Cv32F => typeof(float),
            DepthType.Cv64F => typeof(double),
            _ => throw new NotSupportedException("depth " + depth)
        };

        internal static DepthType DepthOf(Type t)
        {
            for (var d = DepthType.Cv8U; d <= DepthType.Cv64F; d++)
                if (ElemType(d) == t) return d;
            throw new NotSupportedException("element type " + t);
        }

        internal static int SizeOf(DepthType depth) => Marshal.SizeOf(ElemType(depth));

        /// <summary>The largest value of an integer depth; 1 for floating point (full alpha).</summary>
        internal static double MaxOf(DepthType depth) => depth switch
        {
            DepthType.Cv8U => byte.MaxValue,
            DepthType.Cv8S => sbyte.MaxValue,
            DepthType.Cv16U => ushort.MaxValue,
            DepthType.Cv16S => short.MaxValue,
            DepthType.Cv32S => int.MaxValue,
            _ => 1.0
        };

        private static double Sat(double v, double lo, double hi) => double.IsNaN(v) ? 0 : Math.Max(lo, Math.Min(hi, Math.Round(v)));

        #endregion

        #region reading and writing elements

        private bool IsContinuous => Step == Cols * NumberOfChannels;

        /// <summary>The elements of this view in a new one-dimensional array of the element type.</summary>
        private Array Gather()
        {
            int rowLen = Cols * NumberOfChannels, es = SizeOf(Depth);
            Array flat = Array.CreateInstance(ElemType(Depth), Rows * rowLen);
            if (IsContinuous)
                Buffer.BlockCopy(Storage, Offset * es, flat, 0, flat.Length * es);
            else
                for (int r = 0; r < Rows; r++)
                    Buffer.BlockCopy(Storage, (Offset + r * Step) * es, flat, r * rowLen * es, rowLen * es);
            return flat;
        }

        private void Scatter(Array flat)
        {
            int rowLen = Cols * NumberOfChannels, es = SizeOf(Depth);
            if (IsContinuous)
                Buffer.BlockCopy(flat, 0, Storage, Offset * es, Length * es);
            else
                for (int r = 0; r < Rows; r++)
                    Buffer.BlockCopy(flat, r * rowLen * es, Storage, (Offset + r * Step) * es, rowLen * es);
        }

        /// <summary>All elements, row by row, channels interleaved.</summary>
        internal double[] Read()
        {
            Array flat = Gather();
            var v = new double[flat.Length];
            switch (flat)
            {
                case byte[] a: for (int i = 0; i < a.Length; i++) v[i] = a[i]; break;
                case sbyte[] a: for (int i = 0; i < a.Length; i++) v[i] = a[i]; break;
                case ushort[] a: for (int i = 0; i < a.Length; i++) v[i] = a[i]; break;
                case short[] a: for (int i = 0; i < a.Length; i++) v[i] = a[i]; break;
                case int[] a: for (int i = 0; i < a.Length; i++) v[i] = a[i]; break;
                case float[] a: for (int i = 0; i < a.Length; i++) v[i] = a[i]; break;
                case double[] a: Array.Copy(a, v, a.Length); break;
            }
            return v;
        }

        /// <summary>Stores v (as Read returns it), rounding and saturating to the element type.</summary>
        internal void Write(double[] v)
        {
            int n = Length;
            Array flat;
            switch (Depth)
            {
                case DepthType.Cv8U: { var a = new byte[n]; for (int i = 0; i < n; i++) a[i] = (byte)Sat(v[i], 0, 255); flat = a; break; }
                case DepthType.Cv8S: { var a = new sbyte[n]; for (int i = 0; i < n; i++) a[i] = (sbyte)Sat(v[i], -128, 127); flat = a; break; }
                case DepthType.Cv16U: { var a = new ushort[n]; for (int i = 0; i < n; i++) a[i] = (ushort)Sat(v[i], 0, 65535); flat = a; break; }
                case DepthType.Cv16S: { var a = new short[n]; for (int i = 0; i < n; i++) a[i] = (short)Sat(v[i], -32768, 32767); flat = a; break; }
                case DepthType.Cv32S: { var a = new int[n]; for (int i = 0; i < n; i++) a[i] = (int)Sat(v[i], int.MinValue, int.MaxValue); flat = a; break; }
                case DepthType.Cv32F: { var a = new float[n]; for (int i = 0; i < n; i++) a[i] = (float)v[i]; flat = a; break; }
                default: { var a = new double[n]; Array.Copy(v, a, n); flat = a; break; }
            }
            Scatter(flat);
        }

        /// <summary>
        /// Makes this array an output of the given shape. A plain Mat is reallocated when shape or
        /// type differ; an Image's or Matrix's Mat keeps its element type (values are converted on
        /// Write) and only follows a new size.
        /// </summary>
        internal void Fit(int rows, int cols, int channels, DepthType depth)
        {
            if (depth == DepthType.Default) depth = Depth;
            if (rows == Rows && cols == Cols && channels == NumberOfChannels && (depth == Depth || FixedType)) return;
            if (FixedType)
            {
                if (channels != NumberOfChannels)
                    throw new ArgumentException($"result has {channels} channels, the {NumberOfChannels}-channel output cannot take it");
                Type t = ElemType(Depth);
                Array s = Storage.Rank == 3 ? Array.CreateInstance(t, rows, cols, channels)
                    : Storage.Rank == 2 ? Array.CreateInstance(t, rows, cols * channels)
                    : Array.CreateInstance(t, rows * cols * channels);
                Init(s, rows, cols, Depth, channels, 0, cols * channels);
            }
            else
            {
                Init(Array.CreateInstance(ElemType(depth), rows * cols * channels), rows, cols, depth, channels, 0, cols * channels);
            }
        }

        internal void Assign(int rows, int cols, int channels, DepthType depth, double[] values)
        {
            Fit(rows, cols, channels, depth);
            Write(values);
        }

        internal static Mat Of(IInputArray array) => array?.GetInputArray().Mat;

        #endregion

        /// <summary>dst = this * alpha + beta, stored as rtype (Default keeps this type).</summary>
        public void ConvertTo(IOutputArray dst, DepthType rtype, double alpha = 1, double beta = 0)
        {
            double[] v = Read();
            for (int i = 0; i < v.Length; i++) v[i] = v[i] * alpha + beta;
            Of(dst).Assign(Rows, Cols, NumberOfChannels, rtype == DepthType.Default ? Depth : rtype, v);
        }

        /// <summary>Copies all pixels, or only those where the one-channel mask is non-zero.</summary>
        public void CopyTo(IOutputArray dst, IInputArray mask = null)
        {
            Mat d = Of(dst);
            double[] v = Read();
            if (mask != null)
            {
                bool fresh = d.Rows != Rows || d.Cols != Cols || d.NumberOfChannels != NumberOfChannels;
                d.Fit(Rows, Cols, NumberOfChannels, Depth);
                double[] old = fresh ? new double[v.Length] : d.Read();
                double[] m = Of(mask).Read();
                for (int i = 0; i < v.Length; i++)
                    if (m[i / NumberOfChannels] == 0) v[i] = old[i];
            }
            d.Assign(Rows, Cols, NumberOfChannels, Depth, v);
        }

        /// <summary>Copies the raw elements into data.</summary>
        public void CopyTo<T>(T[] data)
        {
            Array flat = Gather();
            Buffer.BlockCopy(flat, 0, data, 0, Buffer.ByteLength(flat));
        }

        public void SetTo(MCvScalar value, IInputArray mask = null) => Fill(value.ToArray(), mask);

        /// <summary>Sets every pixel to a scalar; a single value goes to every channel.</summary>
        public void SetTo(IInputArray value, IInputArray mask = null)
        {
            double[] s = value.GetInputArray().Scalar ?? throw new NotSupportedException("SetTo takes a scalar");
            Fill(s, mask);
        }

        private void Fill(double[] s, IInputArray mask)
        {
            double[] v = mask == null ? new double[Length] : Read();
            double[] m = Of(mask)?.Read();
            int cn = NumberOfChannels;
            for (int i = 0; i < v.Length; i++)
                if (m == null || m[i / cn] != 0)
                    v[i] = s.Length == 1 ? s[0] : i % cn < s.Length ? s[i % cn] : 0;
            Write(v);
        }

        /// <summary>Replaces the raw elements with data, which must hold exactly as many bytes.</summary>
        public void SetTo<T>(T[] data)
        {
            Array flat = Array.CreateInstance(ElemType(Depth), Length);
            if (Buffer.ByteLength(data) != Buffer.ByteLength(flat))
                throw new ArgumentException("data does not match the size of the array");
            Buffer.BlockCopy(data, 0, flat, 0, Buffer.ByteLength(flat));
            Scatter(flat);
        }

        /// <summary>One single-channel copy per channel.</summary>
        public Mat[] Split()
        {
            double[] v = Read();
            int cn = NumberOfChannels, n = Rows * Cols;
            var result = new Mat[cn];
            for (int c = 0; c < cn; c++)
            {
                var ch = new double[n];
                for (int i = 0; i < n; i++) ch[i] = v[i * cn + c];
                result[c] = new Mat(Rows, Cols, Depth, 1);
                result[c].Write(ch);
            }
            return result;
        }

        /// <summary>The same elements seen with cn channels and the given rows (0 keeps the rows).</summary>
        public Mat Reshape(int cn, int rows = 0)
        {
            if (!IsContinuous) throw new InvalidOperationException("only a continuous array can be reshaped");
            if (cn == 0) cn = NumberOfChannels;
            if (rows == 0) rows = Rows;
            int total = Length;
            if (total % (rows * cn) != 0) throw new ArgumentException("the new shape does not fit the elements");
            var m = new Mat(Storage, rows, total / (rows * cn), Depth, cn) { Offset = Offset };
            return m;
        }

        /// <summary>Per-channel minimum and maximum with the first place (x = column, y = row) each occurs.</summary>
        public void MinMax(out double[] minValues, out double[] maxValues, out Point[] minLocations, out Point[] maxLocations)
        {
            int cn = NumberOfChannels;
            minValues = new double[cn]; maxValues = new double[cn];
            minLocations = new Point[cn]; maxLocations = new Point[cn];
            double[] v = Read();
            for (int c = 0; c < cn; c++)
            {
                minValues[c] = double.MaxValue; maxValues[c] = double.MinValue;
                for (int i = c, p = 0; i < v.Length; i += cn, p++)
                {
                    if (v[i] < minValues[c]) { minValues[c] = v[i]; minLocations[c] = new Point(p % Cols, p / Cols); }
                    if (v[i] > maxValues[c]) { maxValues[c] = v[i]; maxLocations[c] = new Point(p % Cols, p / Cols); }
                }
                if (v.Length == 0) minValues[c] = maxValues[c] = 0;
            }
        }

        /// <summary>A copy of the elements: [rows, cols] for one channel, else [rows, cols, channels].</summary>
        public Array GetData(bool jagged = true)
        {
            Type t = ElemType(Depth);
            Array a = NumberOfChannels == 1 ? Array.CreateInstance(t, Rows, Cols) : Array.CreateInstance(t, Rows, Cols, NumberOfChannels);
            Array flat = Gather();
            Buffer.BlockCopy(flat, 0, a, 0, Buffer.ByteLength(flat));
            return a;
        }

        public byte[] GetRawData()
        {
            Array flat = Gather();
            var raw = new byte[Buffer.ByteLength(flat)];
            Buffer.BlockCopy(flat, 0, raw, 0, raw.Length);
            return raw;
        }

        /// <summary>
        /// The pixels as an Image. With the same channel count the elements are taken as they are;
        /// otherwise one channel is gray, three or four are colour (and alpha) in the Image's order.
        /// </summary>
        public Image<TColor, TDepth> ToImage<TColor, TDepth>(bool tryShareData = false)
            where TColor : struct, IColor where TDepth : new()
            => new Image<TColor, TDepth>(this);

        /// <summary>
        /// A 24-bit (1 or 3 channels) or 32-bit ARGB (4 channels) bitmap. Values saturate to bytes;
        /// three or four channels are blue, green, red (alpha) unless the owning Image says RGB.
        /// </summary>
        public Bitmap ToBitmap()
        {
            int cn = NumberOfChannels;
            double[] v = Read();
            bool rgb = ColorType == typeof(Rgb) || ColorType == typeof(Rgba);
            var bmp = new Bitmap(Cols, Rows, cn == 4 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, Cols, Rows), ImageLockMode.WriteOnly, bmp.PixelFormat);
            int bpp = cn == 4 ? 4 : 3;
            var row = new byte[bd.Stride];
            for (int y = 0; y < Rows; y++)
            {
                for (int x = 0; x < Cols; x++)
                {
                    int p = (y * Cols + x) * cn;
                    for (int c = 0; c < bpp; c++)
                    {
                        int src = cn == 1 ? 0 : (rgb && c < 3 ? 2 - c : c);
                        row[x * bpp + c] = (byte)Sat(src < cn ? v[p + src] : 255, 0, 255);
                    }
                }
                Marshal.Copy(row, 0, bd.Scan0 + y * bd.Stride, bd.Stride);
            }
            bmp.UnlockBits(bd);
            return bmp;
        }

        /// <summary>True when both have the same size, type and elements.</summary>
        public bool Equals(Mat mat)
        {
            if (mat is null) return false;
            if (ReferenceEquals(mat, this)) return true;
            if (mat.Size != Size || mat.Depth != Depth || mat.NumberOfChannels != NumberOfChannels) return false;
            byte[] a = GetRawData(), b = mat.GetRawData();
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i]) return false;
            return true;
        }
    }
}
