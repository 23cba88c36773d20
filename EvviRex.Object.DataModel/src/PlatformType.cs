/*
 * Holds twenty-five values set by declaration order, from CONCRETE at 0 to WRIGHT_FLYER_TRACK at
 * 24, so inserting a value shifts the ones after it.
 */
namespace EvviRex.Object.DataModel;

/// <summary>
///     Enum for platform types.
/// </summary>
public enum PlatformType
{
    CONCRETE,
    GRASS,
    WATER,
    GRASS_BUMPY,
    ASPHALT,
    SHORT_GRASS,
    LONG_GRASS,
    HARD_TURF,
    SNOW,
    ICE,
    URBAN,
    FOREST,
    DIRT,
    CORAL,
    GRAVEL,
    OIL_TREATED,
    STEEL_MATS,
    BITUMINUS,
    BRICK,
    MACADAM,
    PLANKS,
    SAND,
    SHALE,
    TARMAC,
    WRIGHT_FLYER_TRACK
}
