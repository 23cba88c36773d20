/*
 * Contract for loading a texture image from a file name.
 */
namespace EvviRex.Interfaces
{
    public interface ITextureReader
    {
        ITextureImage Read(string filename);
    }
}
