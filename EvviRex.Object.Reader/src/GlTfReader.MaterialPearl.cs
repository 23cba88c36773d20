using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;

using Matrix = EvviRex.Geometry.Matrix;


namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {

        /// <summary>
        /// Reads the pearlescent extension off a dynamic glTF material; a material without the
        /// extension is left unchanged.
        /// </summary>
        private static void ProcessMaterialPearl(dynamic material, Material mat)
        {

            /* -------- PEARLESCENT EXTENSION -------- */
            if (material.extensions.ASOBO_material_pearlescent == null) // Check if pearlescent extension is applied for this material
                return;

            // The effect is switched on as soon as the extension exists, even if it carries none
            // of the three values.
            mat.UsePearlEffect = true; // Set that we have to use pearl effect with this material
            if (material.extensions.ASOBO_material_pearlescent!.pearlShift != null)
            {
                mat.PearlColorShift = material.extensions.ASOBO_material_pearlescent!.pearlShift; // Set pearl color shift with this material
            }
            // Each value is copied only when present, so a missing field keeps whatever the
            // material already held rather than being cleared.
            if (material.extensions.ASOBO_material_pearlescent!.pearlRange != null)
            {
                mat.PearlColorRange = material.extensions.ASOBO_material_pearlescent!.pearlRange; // Set pearl color range with this material
            }
            if (material.extensions.ASOBO_material_pearlescent!.pearlBrightness != null)
            {
                mat.PearlColorBrightness = material.extensions.ASOBO_material_pearlescent!.pearlBrightness; // Set pearl color brightness with this material
            }

        }
    }
}
