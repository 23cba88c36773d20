/*
 * The read formats include every write name plus TGA, R8, PSD and KTX2, but shared names can
 * differ in value: TIF is 8 when read and 6 when written.
 */
namespace EvviRex.Interfaces.Interfaces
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
        PSD,
        KTX2
    }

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
