/*
 * Copies the six optional blend factors of a glTF material's ASOBO_material_blend_gbuffer
 * extension into a Material, converting each present value to double. A factor missing from the
 * extension, or a missing extension, leaves that Material value as it was.
 */
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;
using System;
using System.Numerics;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        /// <summary>
        /// Member lookups and conversions on the dynamic material bind at run time. Only the
        /// extension itself is null-checked, so material.extensions is assumed to exist.
        /// </summary>
        static void ProcessMaterialBlendGBuffer(dynamic material, Material mat)
        {
            if (material.extensions.ASOBO_material_blend_gbuffer != null)
            {
                // Each factor is checked on its own, so an extension holding only
                // metallicBlendFactor 0.5 sets MetallicBlendFactor to 0.5 and changes nothing
                // else.
                if (material.extensions.ASOBO_material_blend_gbuffer.baseColorBlendFactor != null)
                {
                    // The cast converts at run time, so a value that cannot become a double throws
                    // rather than being skipped.
                    mat.BaseColorBlendFactor = (double)material.extensions.ASOBO_material_blend_gbuffer.baseColorBlendFactor;
                }
                if (material.extensions.ASOBO_material_blend_gbuffer.metallicBlendFactor != null)
                {
                    mat.MetallicBlendFactor = (double)material.extensions.ASOBO_material_blend_gbuffer.metallicBlendFactor;
                }
                if (material.extensions.ASOBO_material_blend_gbuffer.roughnessBlendFactor != null)
                {
                    mat.RoughnessBlendFactor = (double)material.extensions.ASOBO_material_blend_gbuffer.roughnessBlendFactor;
                }
                if (material.extensions.ASOBO_material_blend_gbuffer.normalBlendFactor != null)
                {
                    mat.NormalBlendFactor = (double)material.extensions.ASOBO_material_blend_gbuffer.normalBlendFactor;
                }
                if (material.extensions.ASOBO_material_blend_gbuffer.emissiveBlendFactor != null)
                {
                    mat.EmissiveBlendFactor = (double)material.extensions.ASOBO_material_blend_gbuffer.emissiveBlendFactor;
                }
                if (material.extensions.ASOBO_material_blend_gbuffer.occlusionBlendFactor != null)
                {
                    mat.OcclusionBlendFactor = (double)material.extensions.ASOBO_material_blend_gbuffer.occlusionBlendFactor;
                }
            }
        }
    }
}
