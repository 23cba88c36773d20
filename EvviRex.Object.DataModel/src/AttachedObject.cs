using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EvviRex.Geometry;
using EvviRex.Utils;

namespace EvviRex.Object.DataModel;

/// <summary>
///     Base class for all attachment which represents an attachment.
/// </summary>
public class AttachedObject : SceneGraphNodeContent, IEquatable<AttachedObject>
{
    /// <summary>
    ///     Clone the attached object.
    /// </summary>
    public override SceneGraphNode Clone()
    {
        // The base clone copies attributes, children and transforms only; subclasses add their own
        // fields afterwards.
        AttachedObject attachedObject = new();
        CopyAttributesChildrenTransforms(attachedObject, true, true);
        return attachedObject;
    }

    /// <summary>
    ///     Get the bounding box of the attached object.
    /// </summary>
    public override BoundingBox GetBoundingBox(double time = 0.0, bool ignoreCfgPoint = false,
        bool applyTransformation = true)
    {
        // An attachment is treated as a point, so its box has zero size at Position. The arguments
        // are ignored here.
        return new BoundingBox { Min = Position.Clone(), Max = Position.Clone() };
    }

    /// <summary>
    ///     Position of the attached object
    /// </summary>
    [Category("General")]
    [Description("Position of the attached object")]
    [Browsable(true)]
    [TypeConverter(typeof(Vector3DConverter))]
    [McxObjIgnore]
    public Vector3D Position
    {
        // The position is read from the combined transformation, but the setter writes only
        // TransformItems[0].
        get => GetTransformation().GetTranslation();
        set
        {
            // With no transform present, a new translation-only transform is created; otherwise
            // the first item must be a Transformation, or the null-forgiving cast throws.
            if (TransformItems.Count == 0)
            {
                Transformation trans = new Transformation();
                trans.SetTranslation(value);
                TransformItems.Add(trans);
            }
            else
            {
                (TransformItems[0] as Transformation)!.SetTranslation(value);
            }
        }
    }

    /// <summary>
    ///     Rotation of the attached object
    /// </summary>
    [Category("General")]
    [Description("Rotation of the attached object along the local X, Y and Z axes in degrees. The order of applying the rotations is Z, Y and X.")]
    [Browsable(true)]
    [TypeConverter(typeof(Vector3DConverter))]
    [McxObjIgnore]
    public Vector3D Rotation
    {
        // Rotation is always read and written in the same ZXY order, so a round trip is consistent.
        get => GetTransformation().GetRotation(AxisRotationOrder.ZXY_Intrinsic);
        set
        {
            //Ignore the mode, when set the Euler angles we always use the same order.
            if (TransformItems.Count == 0)
            {
                Transformation trans = new();
                TransformItems.Add(trans);
            }

            (TransformItems[0] as Transformation)!.SetRotation(value.X, value.Y, value.Z, AxisRotationOrder.ZXY_Intrinsic);
        }
    }

    /// <summary>
    ///     Equality operator for AttachedObject
    /// </summary>
    public static bool operator ==(AttachedObject? lhs, AttachedObject? rhs)
    {
        // Two nulls compare equal; a null left side with a non-null right side gives false.
        return lhs?.Equals(rhs) ?? rhs is null;
    }

    /// <summary>
    ///     Inequality operator for AttachedObject
    /// </summary>
    public static bool operator !=(AttachedObject? lhs, AttachedObject? rhs)
    {
        return !(lhs == rhs);
    }

    /// <summary>
    ///     Equality operator for AttachedObject
    /// </summary>
    public bool Equals(AttachedObject? other)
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

        AttachedObject rhs = (AttachedObject)obj;
        // Position and Rotation are compared with the Vector3D operators, which may mean reference
        // or value comparison depending on that type.
        if (Lod != rhs.Lod || Name != rhs.Name || Position != rhs.Position || Rotation != rhs.Rotation)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    ///     get the hash code using the name
    /// </summary>
    public override int GetHashCode()
    {
        // Name must not be null, or every GetHashCode override in this hierarchy throws.
        return Name.GetHashCode();
    }

    protected override void ScaleNodeTranslations(double scale)
    {
        base.ScaleNodeTranslations(scale);
        // This scales the Vector3D returned by the getter; whether that changes the stored
        // transform depends on whether GetTranslation returns a copy.
        Position.X *= scale;
        Position.Y *= scale;
        Position.Z *= scale;
    }
}
