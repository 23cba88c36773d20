/*
 * Contract for a cache of texture images looked up by name, an initial path and a livery. It also
 * declares counters per name, alpha overwrites and temporary search folders. Clone, Clear, and a
 * SaveState/RestoreState pair round out the contract.
 */
using System.Collections.Generic;

namespace EvviRex.Interfaces
{
    public interface ITextureCache
    {
        int NumberOfTextures { get; }
        bool VerticalFlipDds { get; set; }

        ITextureImage GetTextureImage(string textureName, string initialPath, string livery);
        List<ITextureImage> GetTextureImageCube(string textureName, string initialPath, string livery);
        void AddCount(string textureName);
        int GetCount(string textureName);
        void ResetCounters();
        void RemoveUnused();
        void RemoveTexture(string textureName);
        void AddTexture(string textureName, ITextureImage textureImage, int count = 1);
        void AddAlphaOverwrite(string textureName, byte alpha);
        Dictionary<string, string> GetDuplicateTextures();

        ITextureCache Clone();

        void Clear(bool clearAlphaOverwrite = false);
        void SaveState();
        void RestoreState();
        void AddTempSearchPath(List<string> folders);
        void ClearTempSearchPath();
    }
}
