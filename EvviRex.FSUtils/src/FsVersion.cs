/*
 * Lists the simulator generations the tools can tell apart.
 */
namespace EvviRex.FSUtils
{
    public enum FsVersion
    {
        /// <summary>
        /// First member, value 0, so an unset FsVersion reads as unknown.
        /// </summary>
        unknown,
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
        MSFS
    }
}
