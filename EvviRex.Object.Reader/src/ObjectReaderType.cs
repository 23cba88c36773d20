using System.Runtime.CompilerServices;

#pragma warning disable // Fix tons of "never assigned" warnings

#pragma warning disable IDE0130
namespace EvviRex.Object.Reader
{
    /// <summary>
    /// The numeric values are explicit and may be stored or passed as integers, so existing members
    /// should keep their numbers and new readers take new values.
    /// </summary>
    public enum ObjectReaderType
    {
        /// <summary>
        /// AC3D object reader
        /// </summary>
        Ac3d = 0,

        /// <summary>
        /// All file types
        /// </summary>
        All = 1,

        /// <summary>
        /// Assimp object reader
        /// </summary>
        Assimp = 2,

        /// <summary>
        /// BGL object reader
        /// </summary>
        Bgl = 3,

        /// <summary>
        /// BGL FS9 object reader
        /// </summary>
        Bgl9 = 4,

        /// <summary>
        /// BGLX object reader
        /// </summary>
        BglX = 5,

        /// <summary>
        /// CFG object reader
        /// </summary>
        Cfg = 6,

        /// <summary>
        /// DSF object reader
        /// </summary>
        Dsf = 7,

        /// <summary>
        /// FLT object reader
        /// </summary>
        Flt = 8,

        /// <summary>
        /// FSC object reader
        /// </summary>
        Fsc = 9,

        /// <summary>
        /// GLTF object reader
        /// </summary>
        glTf = 10,

        /// <summary>
        /// Google Earth KML object reader
        /// </summary>
        Kml = 11,

        /// <summary>
        /// Google Earth KMZ object reader
        /// </summary>
        Kmz = 12,

        /// <summary>
        /// Autodesk 3D Studio object reader
        /// </summary>
        M3ds = 13,

        /// <summary>
        /// Microsoft 3D object reader
        /// </summary>
        M3mf = 14,

        /// <summary>
        /// MDL object reader
        /// </summary>
        Mdl = 15,

        /// <summary>
        /// MDL version 7 object reader
        /// </summary>
        Mdl7 = 16,

        /// <summary>
        /// MDL version 9 object reader
        /// </summary>
        Mdl9 = 17,

        /// <summary>
        /// MDL GLTF object reader
        /// </summary>
        MdlGltf = 18,

        /// <summary>
        /// MDLX object reader
        /// </summary>
        Mdlx = 19,

        /// <summary>
        /// MOB object reader
        /// </summary>
        Mob = 20,

        /// <summary>
        /// Model XML object reader
        /// </summary>
        ModelXml = 21,

        /// <summary>
        /// OBJ object reader
        /// </summary>
        Obj = 22,

        /// <summary>
        /// Project XML object reader
        /// </summary>
        ProjectXml = 23,

        /// <summary>
        /// SCASM object reader
        /// </summary>
        Scasm = 24,

        /// <summary>
        /// DirectX .X object reader
        /// </summary>
        X = 25,

        /// <summary>
        /// XML object reader
        /// </summary>
        Xml = 26,

        /// <summary>
        /// X-Plane XOBJ object reader
        /// </summary>
        XObj = 27,
    }
}

namespace EvviRex.Object.Reader.Scasm
{
    /// <summary>
    /// The order fixes the underlying integer values of these options, from AlwaysTrue as zero up
    /// to VisibilityCondition; reordering or inserting members changes any values already stored as
    /// numbers.
    /// </summary>
    public enum ConditionOption
    {
        /// <summary>
        /// Always visible (or evaluates to true)
        /// </summary>
        AlwaysTrue,
        /// <summary>
        /// Never visible
        /// </summary>
        AlwaysFalse,
        /// <summary>
        /// Visibility dictated by default values
        /// </summary>
        DefaultValues,
        /// <summary>
        /// Visibility dictated by user selection
        /// </summary>
        UserSpecified,
        /// <summary>
        /// Visibility a variable condition
        /// </summary>
        VisibilityCondition
    }
}
#pragma warning restore IDE0130
