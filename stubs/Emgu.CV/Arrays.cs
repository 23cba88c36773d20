// Stand-in for Emgu.CV: the array interfaces that CvInvoke takes, the InputArray view of them, ScalarArray and IColor.
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    /// <summary>Anything CvInvoke can read: Mat, Image, Matrix or a scalar.</summary>
    public interface IInputArray
    {
        InputArray GetInputArray();
    }

    public interface IOutputArray : IInputArray { }

    public interface IInputOutputArray : IOutputArray { }

    /// <summary>A pixel type of Image: the channel count and the channel values.</summary>
    public interface IColor
    {
        int Dimension { get; }
        MCvScalar MCvScalar { get; set; }
    }

    /// <summary>What an input array holds: a Mat (sharing its pixels) or a scalar.</summary>
    public class InputArray
    {
        internal readonly Mat Mat;
        internal readonly double[] Scalar;

        internal InputArray(Mat mat) { Mat = mat; }
        internal InputArray(double[] scalar) { Scalar = scalar; }

        public Mat GetMat() => Mat ?? throw new InvalidOperationException("a scalar has no Mat");
        public Size GetSize() => Mat == null ? new Size(1, 1) : Mat.Size;
        public DepthType GetDepth() => Mat == null ? DepthType.Cv64F : Mat.Depth;
        public int GetChannels() => Mat == null ? Scalar.Length : Mat.NumberOfChannels;
    }

    /// <summary>A constant; a single value applies to every channel of the other operand.</summary>
    public class ScalarArray : IInputArray
    {
        private readonly double[] _values;

        public ScalarArray(double value) { _values = new[] { value }; }

        public InputArray GetInputArray() => new InputArray(_values);
    }
}
