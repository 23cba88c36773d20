using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using EvviRex.Geometry;
using EvviRex.Utils;

namespace EvviRex.Object.DataModel;

/// <summary>
///     Class which represents an attached model.
/// </summary>
public sealed class AttachedModel : AttachedObject, IEquatable<AttachedModel>
{
    /// <summary>
    ///     The filename of the model to attach. For MSFS this reference is a model XML file.
    /// </summary>
    [Category("Model")]
    [Description("The filename of the model to attach. For MSFS this reference is a model XML file.")]
    [Browsable(true)]
    [Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(UITypeEditor))]
    public string Model { get; set; }

    /// <summary>
    ///     Position of the attached object
    /// </summary>
    [Browsable(false)]
    [McxObjIgnore]
    public new Vector3D Position
    {
        // This hides the base property only to keep it out of the grid; the values still come from
        // the base transform.
        get => base.Position;
        set => base.Position = value;
    }

    /// <summary>
    ///     Rotation of the attached object
    /// </summary>
    [Browsable(false)]
    [McxObjIgnore]
    public new Vector3D Rotation
    {
        // Same as Position: the base rotation is hidden from the grid without changing behaviour.
        get => base.Rotation;
        set => base.Rotation = value;
    }

    /// <summary>
    ///     Clone the attached model.
    /// </summary>
    public override SceneGraphNode Clone()
    {
        // Model is a string, so sharing the reference with the clone is enough.
        AttachedModel attachedModel = new();
        CopyAttributesChildrenTransforms(attachedModel, true, true);
        attachedModel.Name = Name;
        attachedModel.Model = Model;
        return attachedModel;
    }

    /// <summary>
    ///     Equality operator for AttachedModel
    /// </summary>
    public static bool operator ==(AttachedModel? lhs, AttachedModel? rhs)
    {
        // Two nulls compare equal; a null left side with a non-null right side gives false.
        return lhs?.Equals(rhs) ?? rhs is null;
    }

    /// <summary>
    ///     Inequality operator for AttachedModel
    /// </summary>
    public static bool operator !=(AttachedModel lhs, AttachedModel rhs)
    {
        return !(lhs == rhs);
    }

    /// <summary>
    ///     Equality operator for AttachedModel
    /// </summary>
    public bool Equals(AttachedModel? other)
    {
        return Equals(other as object);
    }

    /// <summary>
    ///     Equality operator
    /// </summary>
    public override bool Equals(object? obj)
    {
        // An exact type match is required before the base fields are compared.
        if (obj is null || GetType() != obj.GetType())
        {
            return false;
        }

        if (!base.Equals(obj))
        {
            return false;
        }

        AttachedModel rhs = (AttachedModel)obj;
        // The comparison is ordinal and case-sensitive, so paths differing only in case count as
        // different models.
        if (Model != rhs.Model)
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
        // Only Name feeds the hash, which stays consistent with Equals because Name is compared in
        // the base.
        return Name.GetHashCode();
    }
}
