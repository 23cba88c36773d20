namespace EvviRex.FSUtils
{
    //
    // Summary:
    //
    //     Supported FS versions
    public enum FSVersion
    {
        //
        // Summary:
        //     When the version is not known or does not yet exist
        unknown,
        //
        // Summary:
        //     FS2002 version
        FS2002,
        //
        // Summary:
        //     FS2004 version
        FS2004,
        //
        // Summary:
        //     FSX version
        FSX,
        //
        // Summary:
        //     FSX steam edition version
        FSX_SteamEdition,
        //
        // Summary:
        //     P3D version
        Prepar3D,
        //
        // Summary:
        //     P3D v2 version
        Prepar3Dv2,
        //
        // Summary:
        //     P3D v3 version
        Prepar3Dv3,
        //
        // Summary:
        //     P3D v4 version
        Prepar3Dv4,
        //
        // Summary:
        //     P3D v4.4 version
        Prepar3Dv44,
        //
        // Summary:
        //     P3D v5 version
        Prepar3Dv5,
        //
        // Summary:
        //     Microsoft Flight Simulator version
        MSFS
    }
}
