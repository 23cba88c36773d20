using System;
using System.ComponentModel;

namespace EvviRex.Object.DataModel;

/// <summary>
///     Class which represents an attached library object.
/// </summary>
public sealed class AttachedLibraryObject : AttachedObject, IEquatable<AttachedLibraryObject>
{
    /// <summary>
    ///     GUID of the library object to attach
    /// </summary>
    [Category("LibraryObject")]
    [Description("GUID of the library object to attach")]
    [Browsable(true)]
    public Guid Guid { get; set; }

    /// <summary>
    ///     Factor of the library object
    /// </summary>
    [Category("LibraryObject")]
    [Description("Scale factor of the library object")]
    [Browsable(true)]
    public double Scale { get; set; } = 1;

    /// <summary>
    ///     Clone the attached model.
    /// </summary>
    public override SceneGraphNode Clone()
    {
        // Cloning a library object keeps the same Guid, so the clone points at the same library
        // entry.
        AttachedLibraryObject libObj = new();
        CopyAttributesChildrenTransforms(libObj, true, true);
        libObj.Name = Name;
        libObj.Scale = Scale;
        libObj.Guid = Guid;
        return libObj;
    }

    /// <summary>
    ///     Equality operator for AttachedLibraryObject
    /// </summary>
    public static bool operator ==(AttachedLibraryObject? lhs, AttachedLibraryObject? rhs)
    {
        // Two nulls compare equal; a null left side with a non-null right side gives false.
        return lhs?.Equals(rhs) ?? rhs is null;
    }

    /// <summary>
    ///     Inequality operator for AttachedLibraryObject
    /// </summary>
    public static bool operator !=(AttachedLibraryObject? lhs, AttachedLibraryObject? rhs)
    {
        return !(lhs == rhs);
    }

    /// <summary>
    ///     Equality operator for AttachedLibraryObject
    /// </summary>
    public bool Equals(AttachedLibraryObject? other)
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

        AttachedLibraryObject rhs = (AttachedLibraryObject)obj;
        // Scale is compared exactly as a double, so 1.0 and 0.9999999 are different.
        if (Guid != rhs.Guid || Scale != rhs.Scale)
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
        // Only Name feeds the hash, which stays consistent with Equals because Name is part of the
        // base comparison.
        return Name.GetHashCode();
    }
}
