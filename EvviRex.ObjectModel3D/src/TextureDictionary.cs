/*
 * Caches texture images by lowercased name and loads them from disk on a cache miss, using the
 * shared texture searcher and a loader. Every named lookup also bumps a usage counter. Callers
 * reset the counters, perform lookups, then call RemoveUnused to drop cached entries not requested
 * since the reset. Cube map lookups are counted but never cached. Duplicate detection compares
 * cached images pairwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.TextureLoader;
using EvviRex.TextureObject;

namespace EvviRex.ObjectModel3D
{
    public class TextureDictionary
    {
        /// <summary>
        /// tList and iList are parallel, so the name at index i belongs to the image at iList[i],
        /// and every add or remove touches both. All stored names are lowercased.
        /// </summary>
        readonly List<string> tList;          // Dictionary of textures, as given
        readonly List<TextureImage> iList;     // Dictionary of textures, as read

        readonly AllTextureLoader textureLoader;
        readonly DDSLoader ddsLoader;
        /// <summary>
        /// Usage counts since the last ResetCounters, keyed by lowercased name. RemoveUnused treats
        /// any name missing here as unused.
        /// </summary>
        readonly Dictionary<string, int> countDict;

        /// <summary>
        /// Creates a shallow copy of this dictionary.
        /// The copy shares the same image data.
        /// </summary>
        public TextureDictionary Clone()
        {
            // The copy builds its own loaders and containers; only the names, the image references
            // and the counts are carried over.
            TextureDictionary tDict = new TextureDictionary();

            for (int i = 0; i < tList.Count; i++)
            { 
                tDict.tList.Add(tList[i]);
                tDict.iList.Add(iList[i]);
            }

            foreach (KeyValuePair<string, int> kvp in countDict)
            { 
                tDict.countDict.Add(kvp.Key, kvp.Value);
            }

            return tDict;
        }

        public TextureDictionary()
        {
            tList = new List<string>();
            iList = new List<TextureImage>();
            textureLoader = new AllTextureLoader();
            ddsLoader = new DDSLoader();
            countDict = new Dictionary<string, int>();
        }

        public void ResetCounters()
        { 
            countDict.Clear();
        }

        public void AddCount(string s)
        { 
            // Lowercasing makes "Wall.ACE" and "wall.ace" share one counter, matching the
            // lowercased keys in tList.
            s = s.ToLower();
            if (countDict.ContainsKey(s))
            { 
                countDict[s]++;
            }
            else
            { 
                countDict.Add(s, 1);
            }
        }

        public void RemoveUnused()
        {
            // Walking backward keeps RemoveAt from shifting entries not yet visited. If no lookups
            // occurred since the reset, every cached entry is removed.
            for (int i=tList.Count-1; i>=0; i--)
            {
                if (!countDict.ContainsKey(tList[i]))
                {
                    RemoveTexture(tList[i]);
                }
            }
        }

        public void AddTexture(TextureImage tex, string t)
        {
            t = t.ToLower();
            if (tList.Contains(t))
            {
                // Replacing in place keeps the two lists aligned and the texture's index
                // unchanged.
                int k = tList.IndexOf(t);
                tList[k] = t;
                iList[k] = tex;     // Replace any existing image with this one
            }
            else
            {
                tList.Add(t);
                iList.Add(tex);
            }
        }

        public TextureImage GetTextureImage(string t, string p, string livery)
        {
            t = t?.ToLower();
            if (t != null)
            {
                // Counted before the cache check, so hits, misses and failed loads all mark the
                // name as used.
                AddCount(t);

                if (tList.Contains(t))
                {
                    return iList[tList.IndexOf(t)];
                }
                else
                {
                    // A failed search or read caches nothing, so the next call retries and null is
                    // returned.
                    string fullPath = TextureSearcher.Instance.FindTexture(t, p, livery);

                    if (fullPath != null)
                    {
                        var image = textureLoader.Read(fullPath);

                        if (image != null)
                        {
                            tList.Add(t);
                            iList.Add(image);
                            return image;
                        }
                    }
                }
            }

            return null;
        }

        public List<TextureImage> GetTextureImageCube(string t, string p, string livery)
        {
            t = t?.ToLower();
            if (t != null)
            {
                AddCount(t);

                // Cube maps are searched and read again on every call, and the loader is cleaned
                // up after each read.
                string fullPath = TextureSearcher.Instance.FindTexture(t, p, livery);

                if (fullPath != null)
                {
                    if (ddsLoader.Validate(fullPath) != EValidTexture.NONE)
                    {
                        var cubeImages = ddsLoader.ReadCubeMap(fullPath);
                        ddsLoader.CleanUp();
                        return cubeImages;
                    }
                }
            }

            return null;
        }

        public Dictionary<string, string> GetDuplicateTextures()
        { 
            var dTextures = new Dictionary<string, string>();

            // Each later texture whose image scores above 0.98 against an earlier one is mapped to
            // that earlier name. Names already mapped are skipped on both sides. For example, if b
            // and c both match a, the result is {b→a, c→a}, and c is never compared against b.
            for (int i=0; i<iList.Count; i++)
            {
                if (!dTextures.ContainsKey(tList[i]))
                {
                    for (int j = i + 1; j < iList.Count; j++)
                    {
                        if (!dTextures.ContainsKey(tList[j]))
                        {
                            double comp = iList[i].Compare(iList[j], 20);
                            if (comp > 0.98)
                            {
                                dTextures.Add(tList[j], tList[i]);
                            }
                        }
                    }
                }
            }

            return dTextures;
        }

        public void RemoveTexture(string tex)
        {
            tex = tex.ToLower();
            // An unknown name finds no index, so nothing is removed.
            int k = tList.IndexOf(tex);
            if (k != -1)
            {
                tList.RemoveAt(k);
                iList.RemoveAt(k);
            }
        }
    }
}
