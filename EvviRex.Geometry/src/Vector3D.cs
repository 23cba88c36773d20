/*
 * Holds a homogeneous point or direction, where W is 1 for coordinates and 0 for normals, and the
 * Type property reads and writes that flag. Arithmetic operators combine only X, Y and Z and give
 * the result the left operand's type. Equality compares all four components within a 1e-12
 * tolerance. Angle helpers build on Normalize, Dot and Cross, and GetSeed derives an integer from
 * X and Y.
 */
using System.ComponentModel;

namespace EvviRex.Geometry;

public class Vector3D
{
    /// <summary>
    /// Per-component tolerance for ==; vectors that differ by more than this in any of X, Y, Z or W
    /// are unequal.
    /// </summary>
    private const double Eps = 1e-12;

    [Browsable(false)]
    public double X { get; set; }
    [Browsable(false)]
    public double Y { get; set; }
    [Browsable(false)]
    public double Z { get; set; }
    [Browsable(false)]
    public double W { get; set; }

    public enum VectorType
    {
        Coordinate,
        Normal
    }

    /// <summary>
    /// Maps 0, 1 and 2 to X, Y and Z; every other index, negatives included, reads W.
    /// </summary>
    public double GetElement(int index)
    {
        switch (index)
        {
            case 0: return X;
            case 1: return Y;
            case 2: return Z;
            default: return W;
        }
    }

    /// <summary>
    /// Any index other than 0, 1 or 2 writes W, which can change Type.
    /// </summary>
    public void SetElement(int index, double value)
    {
        switch (index)
        {
            case 0: X = value; break;
            case 1: Y = value; break;
            case 2: Z = value; break;
            default: W = value; break;
        }
    }

    public Vector3D()
    {
        X = 0.0;
        Y = 0.0;
        Z = 0.0;
        W = 1.0;
    }
    public Vector3D(VectorType type)
    {
        X = 0.0;
        Y = 0.0;
        Z = 0.0;
        W = (type == VectorType.Normal) ? 0.0 : 1.0;
    }
    public Vector3D(double x, double y, double z = 0.0)
    {
        X = x;
        Y = y;
        Z = z;
        W = 1.0;
    }
    /// <summary>
    /// Reads only the first three entries, so a shorter array throws.
    /// </summary>
    public Vector3D(float[] pos)
    {
        X = pos[0];
        Y = pos[1];
        Z = pos[2];
        W = 1.0;
    }
    public Vector3D(double x, double y, double z, VectorType type)
    {
        X = x;
        Y = y;
        Z = z;
        W = (type == VectorType.Normal) ? 0.0 : 1.0;
    }

    /// <summary>
    /// Returns a new instance on each read, so changing the result does not affect later reads.
    /// </summary>
    static public Vector3D Up { get { return new Vector3D(0, 0, 1); } }
    [Browsable(false)]
    public VectorType Type
    {
        get
        {
            // Any nonzero W counts as a coordinate, not just 1.
            if (W != 0) return VectorType.Coordinate;
            return VectorType.Normal;
        }
        set
        {
            W = (value == VectorType.Normal) ? 0.0 : 1.0;
        }
    }

    public Vector3D Clone()
    {
        // Passing Type re-derives W as 0 or 1, so a W such as 2 becomes 1 in the copy.
        return new Vector3D(X, Y, Z, Type);
    }
    /// <summary>
    /// Gives an angle in degrees in [0, 360]. Example: for this = (1,0,0), this × Z is (0,-1,0); v
    /// = (0,1,0) gives a dot of -1 and so 360 - 90 = 270, while v = (0,-1,0) gives 90.
    /// </summary>
    public double AngleWith(Vector3D v)
    {
        Vector3D v_unit = v.Normalize();

        if (Cross(new Vector3D(0, 0, 1)).Dot(v_unit) < 0)
            return 360 - ShortestAngleWith(v);
        else
            return ShortestAngleWith(v);
    }
    public double ShortestAngleWith(Vector3D v)
    {
        Vector3D v1_unit = Normalize();
        Vector3D v2_unit = v.Normalize();
        double dot = v1_unit.Dot(v2_unit);
        // The dot product is clamped to [-1, 1] so rounding just past ±1 cannot make Acos return
        // NaN. The result is in [0, 180] degrees, and a zero vector normalises to zero, which
        // gives 90.
        return Math.Acos(Math.Max(-1.0, (Math.Min(1.0, dot)))) * 180 / Math.PI;
    }
    public Vector3D Cross(Vector3D v)
    {
        // Built with the parameterless constructor, so the result is always a coordinate (W = 1),
        // whatever the operands' types.
        return new Vector3D
        {
            X = Y * v.Z - Z * v.Y,
            Y = v.X * Z - X * v.Z,
            Z = X * v.Y - Y * v.X
        };
    }
    public double Distance(Vector3D vec)
    {
        return (this - vec).Length();
    }
    public double Dot(Vector3D v)
    {
        // Ignores W, so Length and Distance use only X, Y and Z.
        return X * v.X + Y * v.Y + Z * v.Z;
    }
    public double Length()
    {
        return Math.Sqrt(Dot(this));
    }
    /// <summary>
    /// Negates in place and leaves W, and with it the type, unchanged.
    /// </summary>
    public void Flip()
    {
        X = -X;
        Y = -Y;
        Z = -Z;
    }
    public Vector3D Normalize()
    {
        Vector3D ret = new Vector3D(Type);
        double length = Length();
        // A zero vector is divided by 1, so it comes back as zero instead of NaN components.
        if (length == 0) length = 1.0;
        ret.X = X / length;
        ret.Y = Y / length;
        ret.Z = Z / length;
        return ret;
    }
    public void ReplaceNaNByZero()
    {
        // Index 3 covers W as well.
        for (int i = 0; i < 4; i++)
            if (double.IsNaN(GetElement(i)))
                SetElement(i, 0.0);
    }
    public override string ToString()
    {
        using (var writer = new StringWriter())
        {
            // Writes only X, Y and Z, formatted with the current culture.
            writer.Write("{0},{1},{2}", X, Y, Z);
            return writer.ToString();
        }
    }

    public static Vector3D operator -(Vector3D v1, Vector3D v2)
    {
        // Point minus point stays a coordinate, because W comes from the left operand's type
        // rather than from subtracting W values.
        return new Vector3D(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z, v1.Type);
    }

    public static Vector3D operator *(Vector3D v, double mult)
    {
        return new Vector3D(v.X * mult, v.Y * mult, v.Z * mult, v.Type);
    }
    public static Vector3D operator *(double mult, Vector3D v)
    {
        return v * mult;
    }
    public static Vector3D operator *(Vector3D v1, Vector3D v2)
    {
        return new Vector3D(v1.X * v2.X, v1.Y * v2.Y, v1.Z * v2.Z, v1.Type);
    }

    public static Vector3D operator /(Vector3D v, double frac)
    {
        return new Vector3D(v.X / frac, v.Y / frac, v.Z / frac, v.Type);
    }
    public static Vector3D operator /(Vector3D v1, Vector3D v2)
    {
        // Componentwise division; a zero component in v2 yields infinity or NaN.
        return new Vector3D(v1.X / v2.X, v1.Y / v2.Y, v1.Z / v2.Z, v1.Type);
    }

    public static Vector3D operator +(Vector3D v1, Vector3D v2)
    {
        return new Vector3D(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z, v1.Type);
    }

    public static bool operator ==(Vector3D? lhs, Vector3D? rhs)
    {

        // Two nulls are equal, and exactly one null is unequal.
        if (rhs is null) return lhs is null;
        if (lhs is null) return false;
        for (int i = 0; i < 4; i++)
        {
            if (Math.Abs(lhs.GetElement(i) - rhs.GetElement(i)) > Eps)
                return false;
        }
        return true;
    }
    public static bool operator !=(Vector3D? lhs, Vector3D? rhs)
    {
        return !(lhs == rhs);
    }
    public override bool Equals(object? obj)
    {
        var otherVector = obj as Vector3D;

        if (otherVector is null)
            return false;

        // Return true if the fields match:
        return this == otherVector;
    }

    public override int GetHashCode()
    {
        // Weights X, Y and Z by 64, 4096 and 262144 and truncates to int, ignoring W. For example,
        // (1,1,1) gives 266304.
        double result = 0;
        double baseVal = 64;
        for (int i = 0; i < 3; i ++)
        {
            result = result + baseVal * GetElement(i);
            baseVal *= 64;
        }

        return (int)result;
    }
    /// <summary>
    /// Performs one linear-congruential step with wrapping 32-bit int arithmetic before the long
    /// modulo, so the result can be negative. Math.Abs throws OverflowException for int.MinValue.
    /// </summary>
    static int Seed2(int seed) { int XORSHIFT_SEED = 192837463 ^ (int)Math.Abs(seed); int a = 1664525; int c = 1013904223; long m = 1L << 32; return (int)((XORSHIFT_SEED * a + c) % m); }
    public int GetSeed()
    {
        // Offsets and scales X and Y before rounding to int; Z is ignored. Convert.ToInt32 rounds
        // half to even and throws OverflowException when the scaled value falls outside the int
        // range.
        int seed3 = Seed2(Convert.ToInt32((X + 180) * 1000 * 1947));
        int seed33 = Seed2(Convert.ToInt32((Y + 90) * 1000 * 2904));
        return Seed2((seed3 ^ seed33));
    }
    public Vector3D GetPerpendicularVector()
	{
        // Builds (|Z|·sgn X, |Z|·sgn Y, -(|X|+|Y|)·sgn Z), whose dot product with this is |X||Z| +
        // |Y||Z| - (|X|+|Y|)|Z| = 0, then normalises it. Example: (0,0,1) gives (1,1,0)/√2.
        return new Vector3D( CopySign(Z, X), 
					         CopySign(Z, Y), 
					         -CopySign(Math.Abs(X) + Math.Abs(Y), Z)).Normalize();
        //overflow/infinite handling left out
    }

	/// <summary>
	/// Treats zero as positive, because Sign(b) + 0.5 is positive for b ≥ 0 and negative for b &lt;
	/// 0. Math.Sign throws ArithmeticException when b is NaN.
	/// </summary>
	private static double CopySign(double a, double b)
	{
		return Math.Sign(Math.Sign(b) + 0.5) * Math.Abs(a);
	}
}
