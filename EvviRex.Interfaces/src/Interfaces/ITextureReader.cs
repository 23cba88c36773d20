/*
 * Loads one texture file into an ITextureImage.
 */
namespace EvviRex.Interfaces.Interfaces
{
    public interface ITextureReader
    {
        ITextureImage Read(string filename);
    }
}
