/*
 * Maps a glTF material, read as a dynamic object, to a MaterialType by checking its extras for a
 * material code and then its extensions for known material extensions. The tests run in a fixed
 * order and the first match returns, so a material with several extensions gets the type of
 * whichever is tested first.
 */
using EvviRex.Object.DataModel;
using System;
using System.Linq;

namespace EvviRex.Object.Reader
{
    /// <summary>
    /// GlTf model reader.
    /// </summary>
    public partial class GlTfReader : ObjectReader
    {
        /// <summary>
        /// Determine the material type from the material's extras and extensions.
        /// </summary>
        /// <param name="material">The glTF material.</param>
        /// <returns>The material type.</returns>
        private static MaterialType DetermineMaterialType(dynamic material)
        {
            dynamic extras = material.extras;
            // A null extras object skips the code checks, and a code matching none of the five
            // names below also falls through to the extension checks rather than returning.
            if (extras?.ASOBO_material_code != null)
            {
                if ((extras.ASOBO_material_code ?? null) == "Porthole") return MaterialType.Porthole;
                if ((extras.ASOBO_material_code ?? null) == "GeoDecalFrosted") return MaterialType.Decal;
                if ((extras.ASOBO_material_code ?? null) == "Tree") return MaterialType.Tree;
                if ((extras.ASOBO_material_code ?? null) == "Vegetation") return MaterialType.Vegetation;
                if ((extras.ASOBO_material_code ?? null) == "Propeller") return MaterialType.Propeller;
            }

            // Without an extensions object the material is Standard. Test order sets priority: a
            // material with both ASOBO_material_clear_coat and ASOBO_material_glass becomes
            // ClearCoat, since that test comes first.
            if (material.extensions != null)
            {
                dynamic clearCoat = material.extensions?.ASOBO_material_clear_coat;
                // Either the clear coat extension or its v2 form yields ClearCoat; glass and
                // anisotropic below accept their v2 forms the same way, and windshield accepts v3.
                if (clearCoat != null || material.extensions.ASOBO_material_clear_coat_v2 != null) return MaterialType.ClearCoat;

                dynamic windShield = material.extensions?.ASOBO_material_windshield;
                if (windShield != null || material.extensions.ASOBO_material_windshield_v3 != null) return MaterialType.Windshield;

                dynamic sss = material.extensions?.ASOBO_material_SSS;
                if (sss != null) return MaterialType.SSS;

                dynamic parallax = material.extensions?.ASOBO_material_parallax_window;
                if (parallax != null) return MaterialType.ParallaxWindow;

                dynamic fresnel_fade = material.extensions?.ASOBO_material_fresnel_fade;
                if (fresnel_fade != null) return MaterialType.FresnelFade;

                dynamic glass = material.extensions?.ASOBO_material_glass;
                if (glass != null || material.extensions.ASOBO_material_glass_v2 != null) return MaterialType.Glass;

                dynamic env = material.extensions?.ASOBO_material_environment_occluder;
                if (env != null) return MaterialType.EnvironmentOccluder;

                dynamic fakeTerrain = material.extensions?.ASOBO_material_fake_terrain;
                if (fakeTerrain != null) return MaterialType.FakeTerrain;

                dynamic invisible = material.extensions?.ASOBO_material_invisible;
                if (invisible != null) return MaterialType.Invisible;

                dynamic anisotropic = material.extensions?.ASOBO_material_anisotropic;
                if (anisotropic != null || material.extensions.ASOBO_material_anisotropic_v2 != null)
                {
                    if (material.extensions.ASOBO_material_detail_map == null) return MaterialType.Anisotropic;
                    return MaterialType.Anisotropic;
                }

                dynamic blend_gbuffer = material.extensions?.ASOBO_material_blend_gbuffer;
                // Both extensions mean a decal, and the variant depends on the detail map
                // extension: a geometry decal whose ASOBO_material_detail_map has a
                // blendMaskTexture yields GeoDecalBlendedMask, otherwise Decal.
                if (blend_gbuffer != null || material.extensions.ASOBO_material_geometry_decal != null)
                {
                    dynamic blendMask = material.extensions?.ASOBO_material_detail_map?.blendMaskTexture;
                    if (blendMask != null) return MaterialType.GeoDecalBlendedMask;
                    return MaterialType.Decal;
                }

                dynamic ghostEffect = material.extensions?.ASOBO_material_ghost_effect;
                if (ghostEffect != null) return MaterialType.Ghost;

                dynamic sail = material.extensions?.ASOBO_material_sail;
                if (sail != null) return MaterialType.Sail;
            }
            // Reached when nothing above matched; Decal can therefore come from either the
            // GeoDecalFrosted code or the decal extensions.
            return MaterialType.Standard;
        }
    }
}
