// Stand-in for Emgu.CV: the Emgu.CV.Util vectors the callers use.
namespace Emgu.CV.Util
{
    public class VectorOfMat
    {
        private readonly List<Mat> _items = new List<Mat>();

        public VectorOfMat(params Mat[] values) { _items.AddRange(values); }

        public void Push(Mat value) => _items.Add(value);
        public int Size => _items.Count;
        public Mat this[int index] => _items[index];
    }

    public class VectorOfPoint
    {
        private readonly Point[] _points;

        /// <summary>
        /// Keeps the caller's array itself, so later writes to it show through; Emgu CV copies the
        /// points.
        /// </summary>
        public VectorOfPoint(Point[] points) { _points = points; }

        public int Size => _points.Length;
        public Point this[int index] => _points[index];
    }

    public class VectorOfVectorOfPoint
    {
        internal readonly List<VectorOfPoint> Items = new List<VectorOfPoint>();

        public int Size => Items.Count;
        public VectorOfPoint this[int index] => Items[index];
    }
}
