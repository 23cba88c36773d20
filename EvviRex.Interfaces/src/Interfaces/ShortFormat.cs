/*
 * Lists short identifiers for the model and scenery file formats that readers and writers use,
 * including several variants of the BGL, MDL and X families. The members are unnumbered, so AC3D
 * is 0 and is the default value, not NONE, and adding a member anywhere but the end renumbers
 * every member after it.
 */
namespace EvviRex.Interfaces.Interfaces
{
    public enum ShortFormat
    {
        AC3D,
        API,
        BGL,
        BGL_9,
        BGL_FLATTEN,
        BGL_GP,
        BGL_P2,
        BGL_P4,
        BGL_P44,
        BGL_X,
        BLEND,
        CFG,
        DAE,
        DSF,    // For X-Plane 11 scenery
        DXF,
        FBX,
        FBX_ASCII,
        FLT,
        FSC,    // For ESP scenery
        FSP,
        GLB,
        GLTF,
        KML,
        KMZ,
        M3DS,
        M3MF,
        MDL,
        MDL_7,
        MDL_9,
        MDL_9_AIRCRAFT,
        MDL_9_SCENERY,
        MDL_GLTF,
        MDL_P2,
        MDL_P4,
        MDL_P44,
        MDL_X,
        MOB,
        MSFS_2020_GLTF,
        MSFS_2020_PACKAGE,
        MSFS_2024_GLTF,
        MSFS_2024_PACKAGE,
        NONE,
        OBJ,
        OBJ_OLD,
        SCA, // https://www.prepar3d.com/SDKv4/sdk/cpp/GenericSample.html#_sca
        SCA_GP,
        SCM,    // For ESP scenery
        SHP,
        STL,
        TGI,
        TSC,    // For ESP scenery
        TXT_9,
        TXT_X,
        X,
        XML,
        XML_9,
        XML_MODEL,
        XML_MSFS,
        XML_PROJECT,
        XML_X,
        XOBJ,
        X_9_SCENERY,
        X_9_AIRCRAFT,
        X_P2,
        X_P4,
        X_P44,
        X_X,
    }
}
