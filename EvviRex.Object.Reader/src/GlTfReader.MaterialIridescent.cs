/*
 * Copies the optional iridescence settings from a parsed glTF material's ASOBO_material_iridescent
 * extension onto a Material: a thickness texture found through GetTexture, plus minimum thickness,
 * maximum thickness and brightness. Each value is applied only when present, so absent ones leave
 * the Material unchanged.
 */
using EvviRex.Object.DataModel;

using System;


namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
      private void ProcessMaterialIridescent(dynamic material, Material mat)
        {
            if (material.extensions.ASOBO_material_iridescent == null)
                return;

            // The null-conditional skips the lookup whether the texture object or its index is
            // missing.
            if (material.extensions.ASOBO_material_iridescent.iridescentThicknessTexture?.index != null)
            {
                int texIndex = (int)material.extensions.ASOBO_material_iridescent.iridescentThicknessTexture.index;
                mat.IridescentThicknessTexture = GetTexture(texIndex);
            }

            if (material.extensions.ASOBO_material_iridescent.iridescentMinThickness != null)
            {
                // The dynamic value is converted to the property's type at runtime on assignment.
                mat.IridescentMinimumThickness = material.extensions.ASOBO_material_iridescent.iridescentMinThickness;
            }

            if (material.extensions.ASOBO_material_iridescent.iridescentMaxThickness != null)
            {
                mat.IridescentMaximumThickness = material.extensions.ASOBO_material_iridescent.iridescentMaxThickness;
            }

            if (material.extensions.ASOBO_material_iridescent.iridescentBrightness != null)
            {
                mat.IridescentBrightness = material.extensions.ASOBO_material_iridescent.iridescentBrightness;
            }
        }
    }
}
