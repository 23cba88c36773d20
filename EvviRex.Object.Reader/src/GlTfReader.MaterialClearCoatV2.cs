/*
 * Copies the clear coat settings from a glTF material's ASOBO_material_clear_coat_v2 extension,
 * read as dynamic JSON, into a DataModel.Material. Every entry is optional: only those present
 * overwrite the matching property, so anything missing keeps whatever mat already held. Texture
 * entries are resolved by passing their index to GetTexture, while factor, tiling and roughness
 * values are assigned directly and converted at runtime to each property's type.
 */
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using lib3ds.Net;
using Microsoft.CSharp.RuntimeBinder;
using System.Numerics;
using EvviRex.Utils;
using EvviRex.Texture.Object;

namespace EvviRex.Object.Reader{
    /// <summary>
    /// Object reader for glTF or glb objects.
    /// </summary>
    public partial class GlTfReader : ObjectReader
    {
        #region Private Functions
        private void ProcessMaterialClearCoatV2(dynamic material, DataModel.Material mat)
        {
            // Abort if extensions ASOBO_material_clear_coat_v2 is not present.
            dynamic extensions = material.extensions;
            dynamic ASOBO_material_clear_coat_v2 = extensions.ASOBO_material_clear_coat_v2;
            // Materials without this extension return here with mat left untouched.
            if (ASOBO_material_clear_coat_v2 == null)
                return;

            // Process clearcoatColorRoughnessTexture.
            dynamic clearcoatColorRoughnessTexture = ASOBO_material_clear_coat_v2.clearcoatColorRoughnessTexture;
            // The null-conditional covers both a missing texture object and one without an index;
            // in either case the current ClearCoatTexture stays.
            if (clearcoatColorRoughnessTexture?.index != null)
            {
                // The dynamic cast is resolved at runtime from whatever type the parsed index
                // holds.
                int index = (int)clearcoatColorRoughnessTexture.index;
                mat.ClearCoatTexture = GetTexture(index);
            }

            // Process clearcoatNormalTexture.
            dynamic clearcoatNormalTexture = ASOBO_material_clear_coat_v2.clearcoatNormalTexture;
            if (clearcoatNormalTexture?.index != null)
            {
                int index = (int)clearcoatNormalTexture.index;
                mat.ClearCoatNormalTexture = GetTexture(index);
            }

            // Only null is filtered out, so a present value of 0 still replaces the current
            // factor.
            dynamic clearcoatRoughnessFactor = ASOBO_material_clear_coat_v2.clearcoatRoughnessFactor;
            if (clearcoatRoughnessFactor != null)
                mat.ClearCoatRoughnessFactor = clearcoatRoughnessFactor;
            dynamic clearcoatNormalFactor = ASOBO_material_clear_coat_v2.clearcoatNormalFactor;
            if (clearcoatNormalFactor != null)
                mat.ClearCoatNormalFactor = clearcoatNormalFactor;

            dynamic clearcoatColorRoughnessTiling = ASOBO_material_clear_coat_v2.clearcoatColorRoughnessTiling;
            if (clearcoatColorRoughnessTiling != null)
                mat.ClearCoatColorRoughnessTiling = clearcoatColorRoughnessTiling;
            dynamic clearcoatColorNormalTiling = ASOBO_material_clear_coat_v2.clearcoatColorNormalTiling;
            if (clearcoatColorNormalTiling != null)
                mat.ClearCoatColorNormalTiling = clearcoatColorNormalTiling;

            // The two roughness settings follow the same rule: each is copied only when the
            // extension supplies it.
            dynamic clearcoatInverseRoughness = ASOBO_material_clear_coat_v2.clearcoatInverseRoughness;
            if (clearcoatInverseRoughness != null)
                mat.ClearCoatInverseRoughness = clearcoatInverseRoughness;
            dynamic clearcoatBaseRoughness = ASOBO_material_clear_coat_v2.clearcoatBaseRoughness;
            if (clearcoatBaseRoughness != null)
                mat.ClearCoatBaseRoughness = clearcoatBaseRoughness;
        }
        #endregion
    }
}
