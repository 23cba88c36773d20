/*
 * Lists the formats a texture may be read from; TGA, R8 and PSD have no write counterpart.
 */
namespace EvviRex.Interfaces
{
    public enum TextureFormatRead
    {
        BMP,
        JPG,
        PNG,
        DDS,
        DXTBMP,
        RGB,
        TGA,
        R8,
        TIF,
        PSD
    }
}
