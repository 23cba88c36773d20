/*
 * Contract for saving a texture to a file in a chosen format and origin.
 */
namespace EvviRex.Interfaces
{
    public interface ITextureWriter
    {
        void Write(ITextureImage texture, string filename, TextureFormatWrite format, TextureOrigin textureOrigin = TextureOrigin.Default);
    }
}
