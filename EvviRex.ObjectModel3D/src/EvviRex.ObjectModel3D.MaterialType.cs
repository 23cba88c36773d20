/*
 * Lists the material kinds a model can use, numbered from zero in the order declared, Anisotropic
 * through Windshield.
 */
namespace EvviRex.ObjectModel3D
{
    public enum MaterialType
    {
        Anisotropic,
        ClearCoat,
        Decal,
        EnvironmentOccluder,
        FakeTerrain,
        FresnelFade,
        GeoDecalFrosted,
        Glass,
        Hair,
        Invisible,
        ParallaxWindow,
        Porthole,
        SSS,
        Standard,
        Windshield,
    };
}
