/*
 * Builds a spot light from a dynamic glTF light node, copying only the properties the node
 * actually has so that missing ones keep the light's own defaults.
 */
using System;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        EvviRex.Object.DataModel.AttachedLight ReadAdvancedLight(dynamic node)
        {
            // The type is fixed to Spot whatever the node holds, and the name comes from _obj with
            // "light" as its base.
            var light = new EvviRex.Object.DataModel.AttachedLight(EvviRex.Object.DataModel.LightType.Spot);
            light.Name = _obj.GetUniqueAttachPointName("light");

            if (node.inner_cone_angle != null)
                light.InnerConeAngle = (double)node.inner_cone_angle;

            if (node.outer_cone_angle != null)
                light.OuterConeAngle = (double)node.outer_cone_angle;

            // Only the first three entries are read, so any fourth channel is ignored.
            if (node.color != null)
                light.Color = new Color(Convert.ToDouble(node.color[0]), Convert.ToDouble(node.color[1]), Convert.ToDouble(node.color[2]));

            // The raw intensity is not stored directly but passed through LightUtils with
            // _msfsVersion.
            if (node.intensity != null)
                light.Strength = LightUtils.CheckIntensityScaling(Convert.ToDouble(node.intensity), _msfsVersion, false);

            // The flag is inverted: a true day_night_cycle hides the light during the day.
            if (node.day_night_cycle != null)
                light.ShowDuringDay = !Convert.ToBoolean(node.day_night_cycle);

            if (node.source_radius != null)
                light.SourceRadius = (double)node.source_radius;

            if (node.channel_exterior != null)
                light.ChannelExterior = Convert.ToBoolean(node.channel_exterior);

            if (node.channel_interior != null)
                light.ChannelInterior = Convert.ToBoolean(node.channel_interior);

            return light;
        }
    }
}
