/*
 * Enumerations for building generation: texture kinds, dormer roof shapes, gable modes, roof
 * types, footprint modifications, wall texture mapping preferences and modes, mapping directions
 * and semantic region types.
 */
namespace EvviRex.Object.Building;

public enum BuildingTextureType
{
    Wall,
    Roof
}

public enum DormerRoofType
{
    Flat,
    Hipped,
    GabledHipped,
    Sloped
}

public enum GableMode
{
    FullGable,
    HalfGable,
    NoGable
}

public enum RoofType
{
    Flat,
    Hipped,
    Mansard,
    Parapets
}

public enum FootprintModification
{
    None,
    ExtraGableRectangle,
    ExtraGableLShape
}

public enum MappingPreference
{
    NoPreference,
    Window,
    Door,
    DoorWindow,
    NoSemantics
}

/// <summary>
/// The first five members share names with MappingPreference, and
/// WallGeometryUtils.ToTextureMappingMode maps each preference onto its namesake.
/// </summary>
public enum TextureMappingMode
{
    NoPreference,
    Window,
    Door,
    DoorWindow,
    NoSemantics,
    NoSemanticsFocus,
    SemanticFocus,
    GableNoSemantics,
    GableWindow
}

public enum MappingDirection
{
    X,
    Y
}

public enum TextureSemanticType
{
    Window,
    Door,
    Other
}
