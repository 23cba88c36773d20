/*
 * Names the 16-bit chunk ids M3DsWriter uses; the enum is backed by ushort so each value fits the
 * two-byte id that begins every 3DS chunk header.
 */
namespace EvviRex.Object.Writer
{
    /// <summary>
    /// Chunk ids of the 3DS format that M3DsWriter writes.
    /// </summary>
    public enum MainChunkIds : ushort
    {
        /// <summary>
        /// Color24 and IntegerPercentage are sub-chunks nested inside colour chunks such as
        /// DiffuseColor and percentage chunks such as Shininess, not top-level ids.
        /// </summary>
        Color24 = 0x0011,
        IntegerPercentage = 0x0030,
        VERSION = 0x0002,
        // The master scale chunk.
        MDATA = 0x0100,
        EditorData = 0x3D3D,
        EditVersion = 0x3D3E,
        NamedObject = 0x4000,
        TriangleMesh = 0x4100,
        VertexArray = 0x4110,
        IndexArray = 0x4120,
        FaceMaterial = 0x4130,
        TexNavArray = 0x4140,
        /// <summary>
        /// PRIMARY is the root chunk of a 3DS file; EditorData and the other blocks nest beneath
        /// it.
        /// </summary>
        PRIMARY = 0x4D4D,
        MaterialName = 0xA000,
        AmbientColor = 0xA010,
        DiffuseColor = 0xA020,
        SpecularColor = 0xA030,
        Shininess = 0xA040,
        ShiningStrength = 0xA041,
        Transparency = 0xA050,
        TransparencyFalloff = 0xA052,
        ReflectionBlur = 0xA053,
        SelfIllumination = 0xA084,
        ReflSharpness = 0xA087,
        MatShader = 0xA08A,
        FlagsBlock = 0xA100,
        TextureMapInformation = 0xA200,
        BumpMap = 0xA230,
        TextureMapName = 0xA300,
        SelfIlluminationMap = 0xA33D,
        UTile = 0xA351,
        VTile = 0xA353,
        MaterialBlock = 0xAFFF
    }
}
