/*
 * Writes an ITextureImage in a TextureFormatWrite, and gives that format's description and file
 * extension.
 */
namespace EvviRex.Interfaces.Interfaces
{
    public interface ITextureWriter
    {
        void Write(ITextureImage texture, string filename, TextureFormatWrite format, TextureOrigin textureOrigin = TextureOrigin.Default);

        string GetDescription(TextureFormatWrite format);

        string GetExtension(TextureFormatWrite format);
    }
}
