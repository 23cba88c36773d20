// Stand-in for Emgu.CV: the Emgu.CV.Structure types the callers use (colors, scalar, term criteria, shapes).
using Emgu.CV.CvEnum;

namespace Emgu.CV.Structure
{
    /// <summary>Up to four channel values.</summary>
    public struct MCvScalar
    {
        public double V0, V1, V2, V3;

        public MCvScalar(double v0, double v1 = 0, double v2 = 0, double v3 = 0)
        {
            V0 = v0; V1 = v1; V2 = v2; V3 = v3;
        }

        public double[] ToArray() => new[] { V0, V1, V2, V3 };
    }

    public struct MCvTermCriteria
    {
        public TermCritType Type;
        public int MaxIter;
        public double Epsilon;

        /// <summary>Stops after maxIteration iterations or once the change falls below eps.</summary>
        public MCvTermCriteria(int maxIteration, double eps)
        {
            Type = TermCritType.Iter | TermCritType.Eps;
            MaxIter = maxIteration;
            Epsilon = eps;
        }
    }

    public struct Gray : IColor
    {
        public Gray(double intensity) : this() { Intensity = intensity; }
        public double Intensity { get; set; }
        public int Dimension => 1;
        public MCvScalar MCvScalar { get => new MCvScalar(Intensity); set => Intensity = value.V0; }
    }

    public struct Rgb : IColor
    {
        public Rgb(double red, double green, double blue) : this() { MCvScalar = new MCvScalar(red, green, blue); }
        public int Dimension => 3;
        public MCvScalar MCvScalar { get; set; }
    }

    public struct Rgba : IColor
    {
        public Rgba(double red, double green, double blue, double alpha) : this() { MCvScalar = new MCvScalar(red, green, blue, alpha); }
        public int Dimension => 4;
        public MCvScalar MCvScalar { get; set; }
    }

    public struct Bgr : IColor
    {
        public Bgr(double blue, double green, double red) : this() { MCvScalar = new MCvScalar(blue, green, red); }
        public int Dimension => 3;
        public MCvScalar MCvScalar { get; set; }
    }

    public struct CircleF
    {
        public CircleF(PointF center, float radius) { Center = center; Radius = radius; }
        public PointF Center { get; set; }
        public float Radius { get; set; }
    }

    /// <summary>A "+" of the given total width and height around the centre.</summary>
    public struct Cross2DF
    {
        public Cross2DF(PointF center, float width, float height) { Center = center; Size = new SizeF(width, height); }
        public PointF Center { get; set; }
        public SizeF Size { get; set; }
    }

    /// <summary>
    /// Holds only the two end points; Emgu CV's struct also has a two-point constructor and Length
    /// and Direction.
    /// </summary>
    public struct LineSegment2DF
    {
        public PointF P1 { get; set; }
        public PointF P2 { get; set; }
    }
}
