/*
 * Copies glassWidth from the material's ASOBO_material_glass_v2 extension onto mat, when it is
 * set.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        private static void ProcessMaterialGlassV2(dynamic material, Material mat)
        {
            dynamic glassExt = material.extensions.ASOBO_material_glass_v2;
            // A null extension or a null glassWidth leaves mat.GlassWidth unchanged.
            if (glassExt?.glassWidth != null)
            {
                mat.GlassWidth = (double)(material.extensions.ASOBO_material_glass_v2.glassWidth);
            }
        }
    }
}
