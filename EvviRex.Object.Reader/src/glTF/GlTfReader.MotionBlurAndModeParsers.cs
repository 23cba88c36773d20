/*
 * Helpers for reading glTF materials and textures: they copy an optional motion-blur flag from a
 * material extension onto the data-model material, map alpha and decal mode strings to enums, and
 * read a texture's source index. Unknown or missing values fall back to a default instead of
 * failing.
 */
using EvviRex.Object.DataModel;
using System.Numerics;

namespace EvviRex.Object.Reader.glTF
{
    public partial class GlTfReader : ObjectReader
    {
        private void ProcessMaterialDisableMotionBlur(dynamic material, Material mat)
        {
            // Both the extension and its enabled field are checked, so a material lacking either
            // keeps its existing DisableMotionBlur value.
            if (material.extensions.ASOBO_material_disable_motion_blur != null)
            {
                if (material.extensions.ASOBO_material_disable_motion_blur.enabled != null)
                {
                    mat.DisableMotionBlur = material.extensions.ASOBO_material_disable_motion_blur.enabled;
                }
            }
        }

        private Material.EAlphaMode ParseAlphaMode(string value)
        {
            switch (value)
            {
                case "MASK":
                    return Material.EAlphaMode.Mask;
                case "BLEND":
                    return Material.EAlphaMode.Blend;
                // Matching is case-sensitive, so "mask" or a null value yields Opaque.
                default:
                    return Material.EAlphaMode.Opaque;
            }
        }

        private Material.EDecalMode ParseDecalMode(string value)
        {
            switch (value)
            {
                case "frosted":
                    return Material.EDecalMode.Frosted;
                case "blendMasked":
                    return Material.EDecalMode.BlendMasked;
                // Any other string, such as "Frosted", gives Default.
                default:
                    return Material.EDecalMode.Default;
            }
        }
        private int GetTextureSource(dynamic texture)
        {
            if (texture.source != null)
            {
                return (int)texture.source;
            }
            else
            {
                // -1 marks a texture with no source index.
                return -1;
            }
        }
    }
}
