/*
 * Copies a glTF material's day-night switch extension onto the model material, turning the switch
 * on when "enabled" is missing.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        private static void ProcessMaterialDayNightSwitch(dynamic material, Material mat)
        {
            // Without the extension, DayNightSwitch keeps its existing value.
            if (material.extensions.ASOBO_material_day_night_switch == null)
                return;

            mat.DayNightSwitch = material.extensions.ASOBO_material_day_night_switch.enabled ?? true;
        }
    }
}
