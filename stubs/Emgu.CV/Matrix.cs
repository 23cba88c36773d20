// Stand-in for Emgu.CV: Matrix<TDepth>, a typed matrix over a Mat, with the members the callers use.
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    /// <summary>Rows x Cols elements (times channels), kept in Data [row, column * channels].</summary>
    public class Matrix<TDepth> : IInputOutputArray where TDepth : new()
    {
        private static readonly DepthType ElemDepth = Mat.DepthOf(typeof(TDepth));

        public Matrix(int rows, int cols) : this(rows, cols, 1) { }

        public Matrix(int rows, int cols, int channels)
            : this(new Mat(new TDepth[rows, cols * channels], rows, cols, ElemDepth, channels) { FixedType = true }) { }

        public Matrix(Size size) : this(size.Height, size.Width) { }

        /// <summary>A column vector holding a copy of data.</summary>
        public Matrix(TDepth[] data) : this(data.Length, 1)
        {
            Buffer.BlockCopy(data, 0, Mat.Storage, 0, Buffer.ByteLength(data));
        }

        /// <summary>Wraps data; the matrix and the array share the elements.</summary>
        public Matrix(TDepth[,] data)
            : this(new Mat(data, data.GetLength(0), data.GetLength(1), ElemDepth, 1) { FixedType = true }) { }

        private Matrix(Mat mat) { Mat = mat; }

        public Mat Mat { get; }
        public int Rows => Mat.Rows;
        public int Cols => Mat.Cols;

        /// <summary>The elements; only for a matrix that is not a row or column of another.</summary>
        public TDepth[,] Data => Mat.Storage is TDepth[,] d && d.GetLength(0) == Rows && d.GetLength(1) == Cols * Mat.NumberOfChannels
            ? d : throw new InvalidOperationException("a row or column view has no Data of its own");

        public InputArray GetInputArray() => new InputArray(Mat);


        /// <summary>A view of one row; writing to it writes to this matrix.</summary>
        public Matrix<TDepth> GetRow(int row) => new Matrix<TDepth>(new Mat(Mat, new Rectangle(0, row, Cols, 1)) { FixedType = true });

        public Matrix<TDepth> GetCol(int col) => new Matrix<TDepth>(new Mat(Mat, new Rectangle(col, 0, 1, Rows)) { FixedType = true });

        /// <summary>Sets every element to value.</summary>
        public void SetValue(double value) => Mat.SetTo(new ScalarArray(value));

        /// <summary>This matrix with the rows of other below it.</summary>
        public Matrix<TDepth> ConcateVertical(Matrix<TDepth> other)
        {
            var m = new Matrix<TDepth>(Rows + other.Rows, Cols, Mat.NumberOfChannels);
            m.Mat.Write(Mat.Read().Concat(other.Mat.Read()).ToArray());
            return m;
        }

        /// <summary>A copy with the same elements in cn channels and the given rows.</summary>
        public Matrix<TDepth> Reshape(int cn, int rows)
        {
            Mat r = Mat.Reshape(cn, rows);
            var m = new Matrix<TDepth>(r.Rows, r.Cols, r.NumberOfChannels);
            m.Mat.Write(r.Read());
            return m;
        }

        /// <summary>Each element times scale plus shift, saturated to TOther.</summary>
        public Matrix<TOther> Convert<TOther>(double scale = 1, double shift = 0) where TOther : new()
        {
            var m = new Matrix<TOther>(Rows, Cols, Mat.NumberOfChannels);
            Mat.ConvertTo(m.Mat, DepthType.Default, scale, shift);
            return m;
        }
    }
}
