/*
 * Copies a glTF material's pbrMetallicRoughness block onto the model's Material by reading the
 * parsed JSON dynamically. Each property is assigned only when it is present, so missing ones
 * leave the Material's existing values. Textures are looked up by index through GetTexture. The
 * occlusion texture is read only when pbrMetallicRoughness exists.
 */
using EvviRex.Object.DataModel;
using Newtonsoft.Json.Linq;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {

        private void ProcessMaterialPbr(dynamic material, EvviRex.Object.DataModel.Material mat)
        {
            if (material.pbrMetallicRoughness != null)
            {
                dynamic pbr = material.pbrMetallicRoughness;
                if (pbr.baseColorFactor != null)
                {
                    // The factor must be a JSON array for the JArray cast to succeed; GetColor
                    // turns it into the diffuse color.
                    mat.DiffuseColor = GlTfHelper.GetColor((JArray)pbr.baseColorFactor);

                }
                if (pbr.baseColorTexture != null)
                {
                    // Only the texture index is read, so other textureInfo fields such as texCoord
                    // are ignored.
                    int index = (int)pbr.baseColorTexture.index;
                    mat.DiffuseTexture = this.GetTexture(index);  // https://github.com/KhronosGroup/glTF/blob/master/specification/2.0/README.md#reference-textureinfo

                }
                if (pbr.roughnessFactor != null)             // https://github.com/KhronosGroup/glTF/blob/master/specification/2.0/README.md#reference-material
                {
                    // The dynamic assignment converts the JSON token to the type of Roughness at
                    // runtime.
                    mat.Roughness = pbr.roughnessFactor;
                }
                if (pbr.metallicFactor != null)             // https://github.com/KhronosGroup/glTF/blob/master/specification/2.0/README.md#reference-material
                {
                    mat.Metallic = pbr.metallicFactor;
                }
                if (material.occlusionTexture != null)          // https://github.com/KhronosGroup/glTF/blob/master/specification/2.0/README.md#reference-normaltextureinfo
                {
                    int index = (int)material.occlusionTexture.index;
                    // Occlusion and metallic-roughness share this single Material slot.
                    mat.MetallicSmoothAoTexture = this.GetTexture(index);

                }
                // This runs after the occlusion step, so when both textures are given, this one is
                // the texture left in MetallicSmoothAoTexture.
                if (pbr.metallicRoughnessTexture != null)   // https://github.com/KhronosGroup/glTF/blob/master/specification/2.0/README.md#reference-textureinfo
                {
                    int index = (int)pbr.metallicRoughnessTexture.index;
                    mat.MetallicSmoothAoTexture = this.GetTexture(index);
                }
            }
        }
}
}
