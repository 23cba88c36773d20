using System;
using System.Collections.Generic;
using System.ComponentModel;
using EvviRex.Geometry;
using EvviRex.Utils;

namespace EvviRex.Object.DataModel;

/// <summary>
///     Class which represents an attached platform.
/// </summary>
public sealed class AttachedPlatform : AttachedObject, IEquatable<AttachedPlatform>
{
    /// <summary>
    /// Not readonly, because applying a transformation replaces the whole list.
    /// </summary>
    private List<Triangle> _triangles;
    private ModelPart? _modelPart;
    /// <summary>
    /// Read-only platforms ignore Width and Length changes, so their triangles stay as loaded.
    /// </summary>
    private readonly bool _readOnly;
    private double _platformWidth;
    private double _platformLength;

    /// <summary>
    ///     Constructor.
    /// </summary>
    public AttachedPlatform(bool isReadonly)
    {
        _triangles = [];
        _readOnly = isReadonly;
    }

    /// <summary>
    ///     Clone the attached platform.
    /// </summary>
    public override SceneGraphNode Clone()
    {
        // The clone keeps the read-only flag; on a read-only clone the Width and Length sets below
        // are ignored.
        AttachedPlatform platform = new(_readOnly);
        CopyAttributesChildrenTransforms(platform, true, true);
        platform.Name = Name;
        platform.PlatformType = PlatformType;
        // On an editable clone each size set rebuilds a flat rectangle, so the copied triangles
        // below replace it afterwards.
        platform.Width = Width;
        platform.Length = Length;
        // This discards the rectangle rebuilt by the size setters, so the source's triangles,
        // possibly already transformed, win.
        platform.TriangleList.Clear();
        foreach (Triangle triangle in TriangleList)
        {
            platform.TriangleList.Add(triangle.Clone());
        }

        return platform;
    }

    /// <summary>
    ///     Get the bounding box of the attached platform
    /// </summary>
    public override BoundingBox GetBoundingBox(double time = 0.0, bool ignoreCfgPoint = false,
        bool applyTransformation = true)
    {
        // An empty triangle list gives the default box, not one at Position. Triangles are already
        // in transformed coordinates.
        BoundingBox boundingBox = new();
        foreach (Triangle triangle in _triangles)
        {
            boundingBox += triangle.GetBoundingBox();
        }

        return boundingBox;
    }

    /// <summary>
    ///     Triangle list of the platform
    /// </summary>
    [Browsable(false)]
    public List<Triangle> TriangleList => _triangles;

    /// <summary>
    ///     The type of platform (solid or symbol).
    /// </summary>
    public PlatformType PlatformType { get; set; }

    /// <summary>
    ///     The width of the platform. This attribute can not be modified from platforms read from MDL files.
    /// </summary>
    [Description("The width of the platform. This attribute can not be modified from platforms read from MDL files.")]
    public double Width
    {
        get => _platformWidth;
        set
        {
            if (_readOnly)
            {
                // Ignored silently, with no exception, so grid edits on read-only platforms have
                // no effect.
                return;
            }

            _platformWidth = value;
            // Each size change regenerates the triangles centred on the origin, which discards any
            // earlier transform applied to them.
            UpdatePlatform();
        }
    }

    /// <summary>
    ///     The length of the platform. This attribute can not be modified from platforms read from MDL files.
    /// </summary>
    [Description("The length of the platform. This attribute can not be modified from platforms read from MDL files.")]
    public double Length
    {
        get => _platformLength;
        set
        {
            if (_readOnly)
            {
                return;
            }

            _platformLength = value;
            UpdatePlatform();

        }
    }

    /// <summary>
    ///     Update the platform while width and length changed.
    /// </summary>
    private void UpdatePlatform()
    {
        // The result is two triangles spanning a Width by Length rectangle in the Z=0 plane,
        // facing +Z; for example, Width 4 and Length 2 gives corners at (±2, ±1).
        Vector3D normal = new(0, 0, 1, Vector3D.VectorType.Normal);
        Triangle t1 = new();
        t1.Vertices[0] = new Vertex(-0.5 * _platformWidth, -0.5 * _platformLength, 0.0);
        t1.Vertices[1] = new Vertex(0.5 * _platformWidth, -0.5 * _platformLength, 0.0);
        t1.Vertices[2] = new Vertex(0.5 * _platformWidth, 0.5 * _platformLength, 0.0);
        t1.Vertices[0].Normal = normal.Clone();
        t1.Vertices[1].Normal = normal.Clone();
        t1.Vertices[2].Normal = normal.Clone();
        Triangle t2 = new();
        t2.Vertices[0] = new Vertex(0.5 * _platformWidth, 0.5 * _platformLength, 0.0);
        t2.Vertices[1] = new Vertex(-0.5 * _platformWidth, 0.5 * _platformLength, 0.0);
        t2.Vertices[2] = new Vertex(-0.5 * _platformWidth, -0.5 * _platformLength, 0.0);
        t2.Vertices[0].Normal = normal.Clone();
        t2.Vertices[1].Normal = normal.Clone();
        t2.Vertices[2].Normal = normal.Clone();
        // The old triangles are replaced rather than appended, so the count is always 2 after a
        // resize.
        _triangles.Clear();
        _triangles.Add(t1);
        _triangles.Add(t2);

        //Force the model part to be recreated as new triangles have been added.
        _modelPart = null;
    }

    /// <summary>
    ///     Apply a transformation to the platform
    /// </summary>
    private void ApplyTransformationToPlatform(Transformation trans)
    {
        // Building a new list keeps the enumeration over _triangles valid while the field is
        // replaced.
        List<Triangle> triangles = [];
        foreach (Triangle tri in _triangles)
        {
            Triangle rotTri = trans.Apply(tri);
            triangles.Add(rotTri);
        }

        _triangles = triangles;
        _modelPart = null;
    }

    /// <summary>
    ///     Equality operator for AttachedPlatform
    /// </summary>
    public static bool operator ==(AttachedPlatform? lhs, AttachedPlatform? rhs)
    {
        return lhs?.Equals(rhs) ?? rhs is null;
    }

    /// <summary>
    ///     Inequality operator for AttachedPlatform
    /// </summary>
    public static bool operator !=(AttachedPlatform? lhs, AttachedPlatform? rhs)
    {
        return !(lhs == rhs);
    }

    /// <summary>
    ///     Equality operator for AttachedPlatform
    /// </summary>
    public bool Equals(AttachedPlatform? other)
    {
        return Equals(other as object);
    }

    /// <summary>
    ///     Equality operator
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is null || GetType() != obj.GetType())
        {
            return false;
        }

        if (!base.Equals(obj))
        {
            return false;
        }

        AttachedPlatform rhs = (AttachedPlatform)obj;
        // The read-only flag and the raw sizes take part in equality, so a read-only and an
        // editable platform never compare equal.
        if (_readOnly != rhs._readOnly || PlatformType != rhs.PlatformType || _platformLength != rhs._platformLength ||
            _platformWidth != rhs._platformWidth || TriangleList.Count != rhs.TriangleList.Count)
        {
            return false;
        }

        for (int triIdx = 0; triIdx < TriangleList.Count; triIdx++)
        {
            // Triangles are compared pairwise in order, so the same triangles in a different order
            // are unequal.
            if (TriangleList[triIdx] != rhs.TriangleList[triIdx])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    ///     get the hash code using the name
    /// </summary>
    public override int GetHashCode()
    {
        return Name.GetHashCode();
    }

    /// <summary>
    ///     The platform as a model part.
    /// </summary>
    public ModelPart AsModelPart(float r = 0.0f, float g = 0.0f, float b = 0.0f,
        MaterialType materialType = MaterialType.Invisible)
    {
        // The model part is built lazily and cached; resizing and applying a transformation both
        // clear the cache.
        if (_modelPart == null)
        {
            UpdateModelPart();
        }

        // All zero means keep the current colour, so pure black cannot be set through this call.
        if (r != 0.0f || b != 0.0f || g != 0.0f)
        {
            // The colour change alters the cached material, so it persists for later callers.
            _modelPart!.Material.DiffuseColor = new Color(r, g, b, 0.5);
        }

        if (_modelPart!.Material.MaterialType != materialType)
        {
            _modelPart!.Material.MaterialType = materialType;
        }

        return _modelPart;
    }

    /// <summary>
    ///     Update the model part based on the triangles defined.
    /// </summary>
    private void UpdateModelPart()
    {
        _modelPart = new ModelPart();
        // The ZBias presumably keeps the platform drawn over coplanar surfaces; alpha is 0.5.
        Material material = new(0.0, 0.0, 0.0, 0.5) { ZBias = 5.0 };
        material.SetDefaultTransparent(120.0);
        material.MaterialType = MaterialType.Invisible;
        // The road and ground-collision flags make the invisible material act as a walkable
        // surface.
        material.RoadMaterial = true;
        material.GroundCollisionMaterial = true;
        _modelPart.Material = material;
        _modelPart.AddTriangles(TriangleList);
        _modelPart.CalculateTangents();
    }

    /// <summary>
    ///     Apply a transformation to the attached platform node's children.
    /// </summary>
    public override void ApplyTransformationNodeChildren(Transformation trans, int transIndex = -1)
    {
        // The children are transformed first, then the platform's own triangles are transformed as
        // well.
        base.ApplyTransformationNodeChildren(trans, transIndex);
        ApplyTransformationToPlatform(trans);
    }
}
