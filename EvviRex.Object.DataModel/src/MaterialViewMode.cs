/*
 * Numbers ten view modes explicitly, from All at 0 to AeroFly at 9.
 */
namespace EvviRex.Object.DataModel;

public enum MaterialViewMode
{
    All = 0,
    Generic = 1,
    FS2004 = 2,
    FSX = 3,
    P3Dv4 = 4,
    P3Dv44_PBR = 5,
    MSFS2020 = 6,
    MSFS2024 = 7,
    XPlane = 8,
    AeroFly = 9
}
