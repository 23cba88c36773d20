/*
 * Reads material settings from glTF JSON through dynamic access. Two methods copy optional ASOBO
 * extension values onto a Material only when present. Two map string codes to enum values with a
 * fallback, and one reads a texture's source index.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        private static void ProcessMaterialDrawOrder(dynamic material, Material mat)
        {
            // The Material's ZBias is overwritten only when the offset is present, so a missing
            // extension or field keeps its existing value.
            if (material.extensions.ASOBO_material_draw_order?.drawOrderOffset != null)
            {
                mat.ZBias = (double)material.extensions.ASOBO_material_draw_order.drawOrderOffset;
            }
        }

        private static void ProcessMaterialDisableMotionBlur(dynamic material, Material mat)
        {
            if (material.extensions.ASOBO_material_disable_motion_blur?.enabled != null)
            {
                mat.DisableMotionBlur = (bool)material.extensions.ASOBO_material_disable_motion_blur.enabled;
            }
        }

        private static Material.EAlphaMode ParseAlphaMode(string value)
        {
            // Matching is exact and case-sensitive, so "mask", an unknown string or null all give
            // Opaque.
            return value switch
            {
                "MASK" => Material.EAlphaMode.Mask,
                "BLEND" => Material.EAlphaMode.Blend,
                _ => Material.EAlphaMode.Opaque
            };
        }

        private static Material.EDecalMode ParseDecalMode(string value)
        {
            // Any value other than these two exact strings, such as "Frosted", gives Default.
            return value switch
            {
                "frosted" => Material.EDecalMode.Frosted,
                "blendMasked" => Material.EDecalMode.BlendMasked,
                _ => Material.EDecalMode.Default
            };
        }

        private static int GetTextureSource(dynamic texture)
        {
            // A missing source yields -1, marking a texture with no image index.
            return texture.source ?? -1;
        }
    }
}
