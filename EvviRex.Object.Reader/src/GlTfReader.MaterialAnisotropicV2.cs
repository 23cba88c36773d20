/*
 * Reads the anisotropic v2 extension of one glTF material and, when it names a texture index,
 * resolves that index through GetTexture into the material's anisotropic direction texture.
 */
using System;
using Assimp;
using EvviRex.Object.DataModel;
using System.Buffers.Binary;
using System.Collections.Concurrent;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        private void ProcessMaterialAnisotropicV2(dynamic material, EvviRex.Object.DataModel.Material mat)
        {
            // If the extension is absent, mat is left unchanged.
            if (((dynamic)material.extensions).ASOBO_material_anisotropic_v2 == null)
                return;

            // The null-conditional skips assignment when the texture object or its index is
            // missing.
            if (((dynamic)((dynamic)((dynamic)material.extensions).ASOBO_material_anisotropic_v2).anisoDirectionRoughnessTexture)?.index != null)
                mat.AnisotropicDirectionTexture = GetTexture((int)((dynamic)((dynamic)((dynamic)material.extensions).ASOBO_material_anisotropic_v2).anisoDirectionRoughnessTexture).index);
        }
    }
}
