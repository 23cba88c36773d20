/*
 * Lists twenty-one material types in alphabetical order; their values follow that order, so
 * inserting a member renumbers every member after it.
 */
namespace EvviRex.Object.DataModel;

public enum MaterialType
{
    Anisotropic, ClearCoat, Decal, EnvironmentOccluder, FakeTerrain,
    FresnelFade, GeoDecalBlendedMask, GeoDecalFrosted, Ghost, Glass,
    Hair, Invisible, ParallaxWindow, Porthole, Propeller, Sail, SSS,
    Standard, Tree, Vegetation, Windshield
}
