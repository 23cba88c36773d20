/*
 * Copies a glTF material's no-cast-shadow flag from its shadow-options extension onto the model
 * material when the flag is present.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Reader;

public partial class GlTfReader : ObjectReader
{
    private static void ProcessMaterialShadowOptions(dynamic material, Material mat)
    {
        // When the extension or flag is absent, NoShadow keeps whatever value it already had.
        if (material.extensions.ASOBO_material_shadow_options?.noCastShadow != null)
        {
            mat.NoShadow = (bool)material.extensions.ASOBO_material_shadow_options.noCastShadow;
        }
    }
}
