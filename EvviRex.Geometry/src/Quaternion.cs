namespace EvviRex.Geometry;

/// <summary>
/// Double-precision rotation quaternion in x, y, z, w order (w is the scalar part), as
/// Transformation reads and writes it.
/// </summary>
public class Quaternion
{
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    public double W { get; set; }

    public Quaternion(double x, double y, double z, double w)
    {
        X = x;
        Y = y;
        Z = z;
        W = w;
    }

    public double Length()
    {
        return Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
    }

    /// <summary>
    /// Hamilton product q1 * q2: the rotation q2 followed by q1.
    /// </summary>
    public static Quaternion Multiply(Quaternion q1, Quaternion q2)
    {
        return new Quaternion(
            q1.W * q2.X + q1.X * q2.W + q1.Y * q2.Z - q1.Z * q2.Y,
            q1.W * q2.Y - q1.X * q2.Z + q1.Y * q2.W + q1.Z * q2.X,
            q1.W * q2.Z + q1.X * q2.Y - q1.Y * q2.X + q1.Z * q2.W,
            q1.W * q2.W - q1.X * q2.X - q1.Y * q2.Y - q1.Z * q2.Z);
    }

    /// <summary>
    /// Conjugate divided by the squared length, so Multiply(q, q.Inverse()) is the identity.
    /// </summary>
    public Quaternion Inverse()
    {
        double lengthSquared = X * X + Y * Y + Z * Z + W * W;
        return new Quaternion(-X / lengthSquared, -Y / lengthSquared, -Z / lengthSquared, W / lengthSquared);
    }

    public Quaternion Normalize()
    {
        double length = Length();
        // A zero quaternion comes back as zero rather than as NaN, as Vector3D.Normalize does.
        if (length == 0) length = 1.0;
        return new Quaternion(X / length, Y / length, Z / length, W / length);
    }

    public override string ToString()
    {
        return string.Format("{0},{1},{2},{3}", X, Y, Z, W);
    }
}
