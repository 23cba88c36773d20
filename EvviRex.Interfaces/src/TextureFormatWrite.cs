/*
 * Lists the formats a texture can be written to, all of which also appear among the readable
 * formats.
 */
namespace EvviRex.Interfaces
{
    public enum TextureFormatWrite
    {
        BMP,
        JPG,
        PNG,
        DDS,
        DXTBMP,
        RGB,
        TIF
    }
}
