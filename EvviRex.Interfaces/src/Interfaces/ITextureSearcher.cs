/*
 * Resolves a texture file name to a path, starting from startPath with an optional livery, and can
 * use temporary extra search folders.
 */
using System.Collections.Generic;

namespace EvviRex.Interfaces.Interfaces
{
    public interface ITextureSearcher
    {
        string FindTexture(string textureFilename, string startPath, string livery = "", bool onlyStartFolder = false);
        
        void AddTempSearchPath(List<string> folders);
        void ClearTempSearchPath();
    }
}
