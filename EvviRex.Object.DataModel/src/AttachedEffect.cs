using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms.Design;

namespace EvviRex.Object.DataModel;

/// <summary>
///     Class which represents an attached effect.
/// </summary>
public sealed class AttachedEffect : AttachedObject, IEquatable<AttachedEffect>
{

    /// <summary>
    /// The effect name
    /// </summary>
    private string _effectName = string.Empty;

    /// <summary>
    ///     Clone the attached model.
    /// </summary>
    public override SceneGraphNode Clone()
    {
        // Clone copies transforms and children first, then the effect fields; the base helper does
        // not set Name, so it is assigned explicitly.
        AttachedEffect fx = new();
        CopyAttributesChildrenTransforms(fx, true, true);
        fx.Name = Name;
        fx.EffectName = EffectName;
        // Strings are immutable, so sharing the parameter string with the clone is enough.
        fx.EffectParameters = EffectParameters;
        fx.HasOriginalLightColor = HasOriginalLightColor;
        // OriginalLightColor is assigned by reference here, so both effects share the same Color
        // instance unless the setter copies it.
        fx.OriginalLightColor = OriginalLightColor;
        return fx;
    }

    /// <summary>
    /// Flag to indicate if this effect was read from a BGL LIGHT and has the orignal color stored.
    /// </summary>
    [Category("Original light")]
    [Description("Flag to indicate if this effect was read from a BGL LIGHT and has the orignal color stored.")]
    [Browsable(true)]
    [ReadOnly(true)]
    public bool HasOriginalLightColor { get; set; } = false;

    /// <summary>
    ///     	Name of the effect file to use
    /// </summary>
    [Category("Effect")]
    [Description("Name of the effect file to use")]
    [Browsable(true)]
    [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
    public string EffectName
    {
        get => _effectName;
        // Any directory part is stripped, so "C:\fx\fx_light.fx" is stored as "fx_light.fx"; use
        // SetEffectNameWithPath to keep a full path.
        set => _effectName = Path.GetFileName(value);
    }

    /// <summary>
    ///     Color the FS2004 light that was mapped on this effect.
    /// </summary>
    [Category("Original light")]
    [Description("Color the FS2004 light that was mapped on this effect.")]
    [Browsable(true)]
    [ReadOnly(true)]
    public Color OriginalLightColor { get; set; } = new(0, 0, 0, 0);

    /// <summary>
    ///     	Parameters for the display of the effect
    /// </summary>
    [Category("Effect")]
    [Description("Parameters for the display of the effect")]
    [Browsable(true)]
    [Editor(typeof(EffectParamEditor), typeof(UITypeEditor))]
    public string EffectParameters { get; set; } = string.Empty;


    /// <summary>
    ///     Set effect name with path
    /// </summary>
    public void SetEffectNameWithPath(string filepath)
    {
        // Bypasses the EffectName setter on purpose so the path is stored unchanged.
        _effectName = filepath;
    }

    /// <summary>
    ///     Equality operator for AttachedEffect
    /// </summary>
    public static bool operator ==(AttachedEffect? lhs, AttachedEffect? rhs)
    {
        // Two nulls compare equal; a null left side with a non-null right side gives false.
        return lhs?.Equals(rhs) ?? rhs is null;
    }

    /// <summary>
    ///     Inequality operator for AttachedEffect
    /// </summary>
    public static bool operator !=(AttachedEffect lhs, AttachedEffect rhs)
    {
        return !(lhs == rhs);
    }

    /// <summary>
    ///     Equality operator for AttachedEffect
    /// </summary>
    public bool Equals(AttachedEffect? other)
    {
        return Equals(other as object);
    }

    /// <summary>
    ///     Equality operator
    /// </summary>
    public override bool Equals(object? obj)
    {
        // An exact type match is required, so an AttachedEffect never equals a plain
        // AttachedObject with the same fields.
        if (obj is null || GetType() != obj.GetType())
        {
            return false;
        }

        // The base check compares Lod, Name, Position and Rotation before the effect-specific
        // fields.
        if (!base.Equals(obj))
        {
            return false;
        }

        AttachedEffect rhs = (AttachedEffect)obj;
        if (EffectName != rhs.EffectName ||
            EffectParameters != rhs.EffectParameters ||
            HasOriginalLightColor != rhs.HasOriginalLightColor ||
            OriginalLightColor != rhs.OriginalLightColor)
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
        // Only Name feeds the hash, so objects that are equal always share a hash, while objects
        // with the same name but different fields merely collide.
        return Name.GetHashCode();
    }
}
