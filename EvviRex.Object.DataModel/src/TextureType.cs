/*
 * Numbers the texture types explicitly and alphabetically, from 0 to 22.
 */
namespace EvviRex.Object.DataModel;

public enum TextureType
{
    AnisotropicDirection = 0,
    BehindWindow = 1,
    ClearCoat = 2,
    ClearCoatNormal = 3,
    Detail = 4,
    DetailBlendMask = 5,
    DetailMetalicRoughAo = 6,
    DetailNormal = 7,
    Diffuse = 8,
    Emissive = 9,
    Environment = 10,
    ExtraOcclusion = 11,
    Fresnel = 12,
    InsectsAlbedo = 13,
    InsectsMask = 14,
    IridescentThickness = 15,
    MetallicSmoothAo = 16,
    Normal = 17,
    Precipitation = 18,
    ScratchesNormal = 19,
    Specular = 20,
    WindshieldDetailNormal = 21,
    WiperMask = 22,
    /// <summary>
    /// Equals the count of the real types before it, so a new type must go before it, and it must
    /// then be renumbered.
    /// </summary>
    NumberOfTextures = 23
}
