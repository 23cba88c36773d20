/*
 * Picks a rendering material type for one glTF material, read as a dynamic object, by testing a
 * material code in its extras first and then a fixed sequence of extension keys. The first match
 * wins. Anything unmatched falls back to the standard type.
 */
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using AssimpInterface;
using System.Drawing.Imaging;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        /// <summary>
        /// The checks below run in order and return on the first hit, so a material with several
        /// extensions takes the type of the earliest one. For example, clear coat plus glass yields
        /// MaterialClearCoat.
        /// </summary>
        private MaterialType DetermineMaterialType(dynamic material)
        {
            // A material code in the extras names the material type directly
            if (material.extras != null && material.extras.ASOBO_material_code != null && material.extras.ASOBO_material_code is string)
            {
                // A string code other than these three falls through to the extension checks, so a
                // code of "Foo" with a glass extension still yields MaterialGlass.
                if (material.extras.ASOBO_material_code == "Porthole")
                {
                    return MaterialType.MaterialPorthole;
                }
                if (material.extras.ASOBO_material_code == "Windshield")
                {
                    return MaterialType.MaterialWindowRainEffect;
                }
                if (material.extras.ASOBO_material_code == "GeoDecalFrosted")
                {
                    return MaterialType.MaterialGeoDecalFrosted;
                }
            }

            // Otherwise the extensions decide the type
            if (material.extensions != null)
            {
                // Clear coat material
                if (material.extensions.ASOBO_material_clear_coat != null)
                {
                    return MaterialType.MaterialClearCoat;
                }

                // Windshield material
                if (material.extensions.ASOBO_material_windshield != null)
                {
                    // This is the same result as the "Windshield" extras code, so either marker
                    // gives the rain-effect type.
                    return MaterialType.MaterialWindowRainEffect;
                }

                // Subsurface scattering, with or without a normal texture
                if (material.extensions.ASOBO_material_SSS != null)
                {
                    // The normal texture is read from the material itself, not from the extension.
                    // With subsurface scattering, having one gives hair and lacking one gives
                    // propeller.
                    if (material.normalTexture != null)
                    {
                        return MaterialType.MaterialHair;
                    }
                    return MaterialType.MaterialPropeller;
                }

                if (material.extensions.ASOBO_material_parallax_window != null)
                {
                    return MaterialType.MaterialParallax;
                }

                if (material.extensions.ASOBO_material_fresnel_fade != null)
                {
                    return MaterialType.MaterialFresnelFade;
                }

                if (material.extensions.ASOBO_material_glass != null)
                {
                    return MaterialType.MaterialGlass;
                }

                if (material.extensions.ASOBO_material_environment_occluder != null)
                {
                    return MaterialType.MaterialEnvironmentOccluder;
                }

                if (material.extensions.ASOBO_material_fake_terrain != null)
                {
                    return MaterialType.MaterialFakeTerrain;
                }

                if (material.extensions.ASOBO_material_invisible != null)
                {
                    return MaterialType.MaterialInvisible;
                }

                if (material.extensions.ASOBO_material_anisotropic != null)
                {
                    return MaterialType.MaterialAnisotropic;
                }

                if (material.extensions.ASOBO_material_blend_gbuffer != null)
                {
                    return MaterialType.MaterialBlend;
                }
            }

            // This is reached when the extensions are null, or when no listed key is present and
            // no extras code matched.
            return MaterialType.MaterialStandard;
        }
    }
}
