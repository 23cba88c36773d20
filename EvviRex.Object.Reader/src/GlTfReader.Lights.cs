/*
 * Turns one dynamic glTF light node into an AttachedLight, copying each field only when the node
 * has it, so absent fields keep the constructor's spot-light defaults. It draws on the reader's
 * shared _obj for a unique attach-point name and on _msfsVersion for intensity scaling.
 */
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Reader;

/// <summary>
///     Glft Object File reader
/// </summary>
public partial class GlTfReader : ObjectReader
{
    private AttachedLight ReadLight(dynamic node)
    {
        var result = new AttachedLight(LightType.Spot, LightCategory.None)
        {
            Name = _obj.GetUniqueAttachPointName("light")
        };
        if (node.cone_angle != null)
        {
            // cone_angle is taken as the full cone, so inner and outer angles both get half of it;
            // 90 gives 45.
            result.InnerConeAngle = node.cone_angle / 2.0;
            result.OuterConeAngle = node.cone_angle / 2.0;
            // A 360 cone covers every direction, so the type switches from spot to point.
            if (node.cone_angle == 360)
            {
                result.Type = LightType.Point;
            }
        }

        if (node.color != null)
        {
            result.Color = new Color(Convert.ToDouble(node.color[0]), Convert.ToDouble(node.color[1]),
                Convert.ToDouble(node.color[2]));
        }

        if (node.intensity != null)
        {
            result.Strength = LightUtils.CheckIntensityScaling(Convert.ToDouble(node.intensity), _msfsVersion, false);
        }

        // Both spellings are accepted; if both are present, has_symmetry wins.
        if (node.has_symmetry != null)
        {
            result.HasSymmetry = node.has_symmetry;
        }
        else if (node.has_simmetry != null)
        {
            result.HasSymmetry = node.has_simmetry;
        }

        if (node.flash_frequency != null)
        {
            result.FlashFrequency = node.flash_frequency;
        }

        // Duration is read only after a positive frequency was set above, so these steps must stay
        // in this order.
        if (node.flash_duration != null && result.FlashFrequency > 0)
        {
            result.FlashDuration = node.flash_duration;
        }

        if (node.flash_phase != null)
        {
            result.FlashPhase = node.flash_phase;
        }

        if (node.rotation_speed != null)
        {
            result.RotationSpeed = node.rotation_speed;
        }

        if (node.rotation_phase != null)
        {
            result.RotationPhase = node.rotation_phase;
        }

        if (node.day_night_cycle != null)
        {
            // A true day_night_cycle sets ShowDuringDay to false.
            result.ShowDuringDay = !Convert.ToBoolean(node.day_night_cycle);
        }

        if (node.random_phase != null)
        {
            result.RandomPhase = Convert.ToBoolean(node.random_phase);
        }

        return result;
    }
}
