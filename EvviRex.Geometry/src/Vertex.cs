/*
 * Bundles a position, a normal and a texture coordinate, with value-style equality built from the
 * == operators of those components. The convenience constructors set a zero normal with W = 0 and
 * a texture coordinate taken from the position's X and Y.
 */
namespace EvviRex.Geometry;

/// <summary>
/// The primary constructor stores its arguments as given, without cloning, so the vertex shares
/// those instances with the caller.
/// </summary>
public sealed class Vertex(Vector3D pos, Vector3D normal, Vector2D texcoor, Vector2D? texcoor2 = null)
    : IEquatable<Vertex>
{
    public Vector3D Coor { get; set; }= pos;

    public Vector3D Normal { get; set; } = normal;

    public Vector2D TexCoor { get; set; } = texcoor;

    public Vertex() : this(new Vector3D(), new Vector3D(Vector3D.VectorType.Normal), new Vector2D())
    {
    }

    public Vertex(double x, double y, double z = 0.0)
        : this(new Vector3D(x, y, z), new Vector3D(Vector3D.VectorType.Normal), new Vector2D(x, y))
    {
    }

    /// <summary>
    /// Clones pos, so later changes to the argument do not reach the vertex. TexCoor copies pos.X
    /// and pos.Y once.
    /// </summary>
    public Vertex(Vector3D pos)
        : this(pos.Clone(), new Vector3D(Vector3D.VectorType.Normal), new Vector2D(pos.X, pos.Y))
    {
    }

    /// <summary>
    /// Copies each component through its own Clone method, so the copy shares no instances with
    /// this vertex.
    /// </summary>
    public Vertex Clone() => new (Coor.Clone(), Normal.Clone(), TexCoor.Clone());

    public static bool operator ==(Vertex? lhs, Vertex? rhs)
    {
        if (lhs is null) return rhs is null;
        if (rhs is null) return lhs is null;
        // Positions and normals compare within Vector3D's per-component tolerance.
        return lhs.Coor == rhs.Coor && lhs.Normal == rhs.Normal && lhs.TexCoor == rhs.TexCoor;
    }

    public static bool operator !=(Vertex? lhs, Vertex? rhs)
    {
        return !(lhs == rhs);
    }

    public bool Equals(Vertex? other)
    {
        return this == other;
    }

    public override bool Equals(object? obj)
    {
        if (obj is not Vertex) return false;
        return this == (obj as Vertex);
    }

    public override int GetHashCode()
    {
        // Sums the component hash codes; the addition wraps on overflow in the default unchecked
        // context.
        return Coor.GetHashCode() + Normal.GetHashCode() + TexCoor.GetHashCode();
    }
}
