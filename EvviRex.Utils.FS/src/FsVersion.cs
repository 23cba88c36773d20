/*
 * Names the flight simulator products and versions that the library tells apart, with Unknown for
 * anything unrecognized.
 */
namespace EvviRex.Utils.FS
{
    public enum FsVersion
    {
        Unknown,
        FS2002,
        FS2004,
        FSX,
        FSX_SteamEdition,
        Prepar3D,
        Prepar3Dv2,
        Prepar3Dv3,
        Prepar3Dv4,
        Prepar3Dv44,
        Prepar3Dv5,
        Prepar3Dv6,
        MSFS2020,
        MSFS2024,
        XP11
    }
}
