/*
 * Locates a texture file by name from a start folder; overloads add a livery name, extra folders,
 * or a start-folder-only search.
 */
using System.Collections.Generic;

namespace EvviRex.Interfaces
{
    public interface ITextureSearcher
    {
        string FindTexture(string textureFilename, string startPath);
        string FindTexture(string textureFilename, string startPath, string liveryName, List<string> tempSearchPath);
        string FindTexture(string textureFilename, string startPath, bool onlyStartFolder);

    }
}
