/*
 * Copies the optional blend factors of a glTF material's ASOBO_material_blend_gbuffer extension
 * onto an already created Material, changing it in place. Each of the six factors is read on its
 * own, so a material may carry any subset of them.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using Assimp;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Xml.Serialization;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        /// <summary>
        /// The material argument is the dynamically typed JSON material; its extensions member must
        /// be non-null, because reading a member of a null dynamic value throws at run time.
        /// </summary>
        private void ProcessMaterialBlendGBuffer(dynamic material, EvviRex.ObjectModel3D.Material mat)
        {
            // Blend Gbuffer extension support
            if (material.extensions.ASOBO_material_blend_gbuffer != null)
            {
                // A key that is absent leaves the matching Material property at whatever value it
                // already held, since the cast and assignment run only when the key exists.
                if (material.extensions.ASOBO_material_blend_gbuffer.baseColorBlendFactor != null)
                {
                    // The JSON number is cast to double, so a factor written as 0.5 becomes 0.5
                    // and an integer 1 becomes 1.0.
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
                    // The checks run in a fixed order, but each writes a distinct property, so
                    // reordering them changes nothing.
                    mat.OcclusionBlendFactor = (double)material.extensions.ASOBO_material_blend_gbuffer.occlusionBlendFactor;
                }
            }
        }
    }
}
