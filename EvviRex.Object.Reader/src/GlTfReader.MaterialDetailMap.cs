/*
 * Copies the optional ASOBO_material_detail_map extension of a glTF material onto a Material. Each
 * field is written only when the JSON supplies it, so absent entries leave the Material's existing
 * values untouched, and texture entries are resolved from their integer index through GetTexture.
 */
using EvviRex.Object.DataModel;
using EvviRex.Utils.glTf;
using System.Numerics;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        private void ProcessMaterialDetailMap(dynamic material, Material mat)
        {
            // Returns early when the extension is absent, so a material without it passes through
            // unchanged.
            if (material.extensions.ASOBO_material_detail_map == null)
                return;

            if (material.extensions.ASOBO_material_detail_map.detailColorTexture?.index != null)
            {
                // The dynamic JSON number is cast to int before GetTexture resolves the index.
                mat.DetailTexture = GetTexture((int)material.extensions.ASOBO_material_detail_map.detailColorTexture.index);
            }

            if (material.extensions.ASOBO_material_detail_map.UVScale != null)
            {
                // The dynamic value converts to DetailMapScale's type at runtime.
                mat.DetailMapScale = material.extensions.ASOBO_material_detail_map.UVScale;
            }

            if (material.extensions.ASOBO_material_detail_map.UVOffset != null)
            {
                // UVOffset needs at least two elements: [0.25, 0.5] gives U 0.25 and V 0.5.
                mat.DetailOffsetU = material.extensions.ASOBO_material_detail_map.UVOffset[0];
                mat.DetailOffsetV = material.extensions.ASOBO_material_detail_map.UVOffset[1];
            }

            if (material.extensions.ASOBO_material_detail_map.blendThreshold != null)
            {
                mat.DetailBlendThreshold = material.extensions.ASOBO_material_detail_map.blendThreshold;
            }

            if (material.extensions.ASOBO_material_detail_map.detailNormalTexture?.index != null)
            {
                mat.DetailNormalTexture = GetTexture((int)material.extensions.ASOBO_material_detail_map.detailNormalTexture.index);
                // A normal scale is read only alongside a normal texture; a scale given without
                // one is ignored.
                if (material.extensions.ASOBO_material_detail_map.detailNormalTexture.scale != null)
                {
                    mat.DetailNormalScale = material.extensions.ASOBO_material_detail_map.detailNormalTexture.scale;
                }
            }

            if (material.extensions.ASOBO_material_detail_map.detailMetalRoughAOTexture != null)
            {
                mat.DetailMetallicRoughAoTexture = GetTexture((int)material.extensions.ASOBO_material_detail_map.detailMetalRoughAOTexture.index);
            }

            if (material.extensions.ASOBO_material_detail_map.blendMaskTexture?.index != null)
            {
                mat.DetailBlendMaskTexture = GetTexture((int)material.extensions.ASOBO_material_detail_map.blendMaskTexture.index);
            }
        }
    }
}
