/*
 * Copies the optional fresnel factor and opacity offset from a glTF material's extension data onto
 * the data-model material, leaving each property unchanged when its value is absent.
 */
using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.Object.Reader;

public partial class GlTfReader : ObjectReader
{
    private static void ProcessMaterialFresnelFade(dynamic material, EvviRex.Object.DataModel.Material mat)
    {
        if (material.extensions.ASOBO_material_fresnel_fade == null)
        {
            return;
        }

        // Each value is checked on its own, so one can be set without the other.
        if (material.extensions.ASOBO_material_fresnel_fade.fresnelFactor != null)
        {
            mat.FresnelFactor = (double)material.extensions.ASOBO_material_fresnel_fade.fresnelFactor;
        }

        if (material.extensions.ASOBO_material_fresnel_fade.fresnelOpacityOffset != null)
        {
            mat.FresnelOpacityOffset =
                (double)material.extensions.ASOBO_material_fresnel_fade.fresnelOpacityOffset;
        }
    }
}
