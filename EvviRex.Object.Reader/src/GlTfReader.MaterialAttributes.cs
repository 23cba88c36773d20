/*
 * Copies the optional material properties of a dynamically typed glTF material onto a Material.
 * Each field is assigned only when the source supplies it, so absent fields leave mat's existing
 * values untouched. Textures are resolved from their integer index through GetTexture.
 */
using EvviRex.Object.DataModel;
using Material = EvviRex.Object.DataModel.Material;
using System;
using EvviRex.Geometry;
using EvviRex.Texture.Object;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;
using Color = EvviRex.Object.DataModel.Color;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        private void ProcessMaterialAttributes(dynamic material, Material mat)
        {
            if (material.emissiveFactor!=null)
            {
                // The helper returns a colour and hands back a separate factor, which is stored on
                // its own.
                mat.EmissiveColor = GlTfHelper.GetColorAndFactor(material.emissiveFactor, out double f);
                mat.EmissiveFactor = f;
            }

            // The ?. operator skips the lookup when either the texture object or its index is
            // missing.
            if (material.emissiveTexture?.index != null)
            {
                mat.EmissiveTexture = GetTexture((int)(material.emissiveTexture.index));
            }

            if (material.normalTexture?.index != null)
            {
                mat.NormalTexture = GetTexture((int)(material.normalTexture.index));
                // The scale is only consulted when a normal texture exists. Without one,
                // BumpMapScale is not changed.
                if (material.normalTexture.scale != null)
                {
                    mat.BumpMapScale = material.normalTexture.scale;
                }
            }

            if (material.alphaMode != null)
            {
                mat.AlphaMode = ParseAlphaMode((string)material.alphaMode);
            }

            if (material.alphaCutoff != null)
            {
                // The glTF alphaCutoff value becomes the material's MaskedThreshold.
                mat.MaskedThreshold = material.alphaCutoff;
            }

            if (material.doubleSided != null)
            {
                mat.DoubleSided = material.doubleSided;
            }
        }
    }
}
