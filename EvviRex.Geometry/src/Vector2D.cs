/*
 * Mutable 2D vector. Every arithmetic operator returns a new instance and leaves both operands
 * unchanged. Equality is tolerant rather than exact.
 */
namespace EvviRex.Geometry;

/// <summary>
/// 2D vector, used for texture coordinates (Vertex.TexCoor); callers set X and Y in place.
/// </summary>
public class Vector2D
{
    /// <summary>
    /// Absolute tolerance per component for ==. For example, (1, 2) and (1 + 1e-13, 2) compare
    /// equal.
    /// </summary>
    private const double Eps = 1e-12;

    public double X { get; set; }
    public double Y { get; set; }

    public Vector2D()
    {
        X = 0.0;
        Y = 0.0;
    }

    public Vector2D(double x, double y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Gives an independent copy, needed because X and Y are settable and instances are passed by
    /// reference.
    /// </summary>
    public Vector2D Clone()
    {
        return new Vector2D(X, Y);
    }

    public override string ToString()
    {
        return string.Format("{0},{1}", X, Y);
    }

    public static Vector2D operator +(Vector2D v1, Vector2D v2)
    {
        return new Vector2D(v1.X + v2.X, v1.Y + v2.Y);
    }

    public static Vector2D operator -(Vector2D v1, Vector2D v2)
    {
        return new Vector2D(v1.X - v2.X, v1.Y - v2.Y);
    }

    public static Vector2D operator *(Vector2D v, double mult)
    {
        return new Vector2D(v.X * mult, v.Y * mult);
    }

    public static Vector2D operator *(double mult, Vector2D v)
    {
        return v * mult;
    }

    public static Vector2D operator /(Vector2D v, double frac)
    {
        // Dividing by zero follows IEEE doubles and yields infinities or NaN, not an exception.
        return new Vector2D(v.X / frac, v.Y / frac);
    }

    /// <summary>
    /// Equality allows 1e-12 per component, as Vector3D does.
    /// </summary>
    public static bool operator ==(Vector2D? lhs, Vector2D? rhs)
    {
        // Two nulls are equal, and a null is never equal to a vector.
        if (rhs is null) return lhs is null;
        if (lhs is null) return false;
        return Math.Abs(lhs.X - rhs.X) <= Eps && Math.Abs(lhs.Y - rhs.Y) <= Eps;
    }

    public static bool operator !=(Vector2D? lhs, Vector2D? rhs)
    {
        return !(lhs == rhs);
    }

    public override bool Equals(object? obj)
    {
        // Defers to the tolerant ==, so Equals gives the same answers as the operator.
        return obj is Vector2D other && this == other;
    }

    public override int GetHashCode()
    {
        // The cast truncates toward zero. For example, (1, 0.5) gives 64 + 2048 = 2112.
        return (int)(64 * X + 4096 * Y);
    }
}
