/*
 * Builds a light attachment from a dynamic glTF node, starting as a spot light and copying each
 * optional property only when the node supplies it. Absent fields keep the AttachedLight defaults,
 * and the name comes from the shared obj.
 */
using System;
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.XPUtils;
using Newtonsoft.Json;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        AttachedObject ReadLight(dynamic node)
        {
            var n = new AttachedLight(AttachedLight.LightType.SPOT);
            // Uniqueness comes from obj, so repeated calls on the same object get distinct names.
            n.Name = obj.GetUniqueAttachPointName("light");
            // Unpack the extras if there are any.
            if (node.cone_angle != null)
            {
                // SpotLight.
                n.InnerConeAngle = node.cone_angle / 2.0;
                // Inner and outer both get half the full cone, so a cone_angle of 90 gives 45 for
                // each.
                n.OuterConeAngle = node.cone_angle / 2.0; 
                // A full 360 cone turns the light into a point light.
                if (node.cone_angle == 360)
                    n.Type = AttachedLight.LightType.POINT;
                     
            }
            if (node.color != null)
                n.Color = new Color(Convert.ToDouble(node.color[0]), 
                    Convert.ToDouble(node.color[1]),
                    Convert.ToDouble(node.color[2]));
            if (node.intensity != null)
                n.Strength = (int)node.intensity;
            if (node.has_simmetry != null)
                n.HasSimmetry = node.has_simmetry;
            if (node.flash_frequency != null)
                n.FlashFrequency = node.flash_frequency;
            if (node.flash_duration != null)
                n.FlashDuration = node.flash_duration;
            if (node.flash_phase != null)
                n.FlashPhase = node.flash_phase;
            if (node.rotation_speed != null)
                n.RotationSpeed = node.rotation_speed;
            if (node.day_night_cycle != null)
                n.ShowDuringDay = (bool)!Convert.ToBoolean(node.day_night_cycle);
            return n;
        }
    }
}
