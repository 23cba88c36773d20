/*
 * Copies the optional decal blend factors and decal mode from a glTF material's
 * ASOBO_material_geometry_decal extension onto a Material, field by field.
 */
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils.glTf;
using System;
using System.Numerics;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {

        /// <summary>
        /// Reads the material's JSON through dynamic access, so member lookups and casts are
        /// resolved at runtime. The caller must ensure material.extensions is non-null, because
        /// member access on a null dynamic value throws.
        /// </summary>
        private static void ProcessMaterialGeometryDecal(dynamic material, Material mat)
        {
            // Asobo decal properties (material.extensions.ASOBO_material_geometry_decal)
            if (material.extensions.ASOBO_material_geometry_decal == null)
            {
                // With no decal extension, every decal field on mat keeps whatever value it
                // already had.
                return;
            }
            // Each property is checked separately, so a partial extension overwrites only the
            // factors it actually lists.
            if (material.extensions.ASOBO_material_geometry_decal.baseColorBlendFactor != null)
            {
                // The runtime double cast throws if the JSON value cannot convert to double.
                mat.BaseColorBlendFactor = (double)material.extensions.ASOBO_material_geometry_decal.baseColorBlendFactor;
            }
            if (material.extensions.ASOBO_material_geometry_decal.metallicBlendFactor != null)
            {
                mat.MetallicBlendFactor = (double)material.extensions.ASOBO_material_geometry_decal.metallicBlendFactor;
            }
            if (material.extensions.ASOBO_material_geometry_decal.roughnessBlendFactor != null)
            {
                mat.RoughnessBlendFactor = (double)material.extensions.ASOBO_material_geometry_decal.roughnessBlendFactor;
            }
            if (material.extensions.ASOBO_material_geometry_decal.normalBlendFactor != null)
            {
                mat.NormalBlendFactor = (double)material.extensions.ASOBO_material_geometry_decal.normalBlendFactor;
            }
            if (material.extensions.ASOBO_material_geometry_decal.emissiveBlendFactor != null)
            {
                mat.EmissiveBlendFactor = (double)material.extensions.ASOBO_material_geometry_decal.emissiveBlendFactor;
            }
            if (material.extensions.ASOBO_material_geometry_decal.occlusionBlendFactor != null)
            {
                mat.OcclusionBlendFactor = (double)material.extensions.ASOBO_material_geometry_decal.occlusionBlendFactor;
            }
            if (material.extensions.ASOBO_material_geometry_decal.mode != null)
            {
                // The mode arrives as text and is converted by ParseDecalMode before being stored.
                mat.DecalMode = ParseDecalMode((string)material.extensions.ASOBO_material_geometry_decal.mode);
            }
        }

    }
}
