/*
 * Caches texture images by name and keeps a use count per name, with calls to reset the counters
 * and remove unused entries. It can also hold alpha overwrite bytes per texture, clone itself,
 * save and restore its state, and take temporary search folders.
 */
using System.Collections.Generic;

namespace EvviRex.Interfaces.Interfaces
{
    public interface ITextureCache
    {
        ITextureImage GetTextureImage(string textureName, string initialPath, string livery);
        List<ITextureImage> GetTextureImageCube(string textureName, string initialPath, string livery);
        void AddCount(string textureName);
        int GetCount(string textureName);
        int NumberOfTextures
        {
            get;
        }
        void ResetCounters();
        void RemoveUnused();
        void RemoveTexture(string textureName);
        void AddTexture(string textureName, ITextureImage textureImage, int count = 1);
        /// <summary>
        /// GetAlphaOverwriteData returns a list of byte arrays per name, so one texture can collect
        /// several alpha overwrites.
        /// </summary>
        void AddAlphaOverwrite(string textureName, byte[] alphaBytes);
        Dictionary<string, string> GetDuplicateTextures();

        ITextureCache Clone();
        void Clear(bool clearAlphaOverwrite = false);
        void SaveState();
        void RestoreState();
        void AddTempSearchPath(List<string> folders);
        void ClearTempSearchPath();
        Dictionary<string, ITextureImage> GetCachedTextures();
        Dictionary<string, List<byte[]>> GetAlphaOverwriteData();
    }
}
