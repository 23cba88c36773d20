using EvviRex.Interfaces.Interfaces;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;

namespace EvviRex.Texture.Object
{
    // Cache the texture images and record the number of times it is called
    // Allows us to dump unwanted textures to avoid duplication
	public class TextureCache(ITextureReader textureReader, ICubeTextureReader cubeTextureReader, ITextureSearcher textureSearcher) : ITextureCache
    {
        /// <summary>
        /// One cache entry; Name is always stored lower-case, so lookups ignore case.
        /// </summary>
        private class TextureCacheData
        {
            public required string Name { get; init; }
            public ITextureImage? Image { get; set; }
            public int Count { get; set; }
        }

        private ITextureReader _textureReader = textureReader;
        private ICubeTextureReader _cubeTextureReader = cubeTextureReader;
        private ITextureSearcher _textureSearcher = textureSearcher;
        private List<TextureCacheData> _cacheData = [];
        private List<TextureCacheData> _previousState;
		private readonly List<string> _inProgressList = [];
        private readonly Dictionary<string, List<byte[]>> _alphaOverwriteDict = [];
		
        /// <summary>
        /// The number of textures cached
        /// </summary>
        public int NumberOfTextures => _cacheData.Count;

        /// <summary>
        /// Clone a cache - this only copies current information so shouldn't be used on in-progress lists
        /// </summary>
        /// <returns>The cloned cache</returns>
        public ITextureCache Clone()
        {
            var cloned = new TextureCache(_textureReader, _cubeTextureReader, _textureSearcher);
            for (int t = 0; t < NumberOfTextures; t++)
            {
                cloned.AddTexture(_cacheData[t].Name, _cacheData[t].Image, _cacheData[t].Count);
            }
            foreach (var kv in _alphaOverwriteDict)
            {
                foreach (var bytes in kv.Value)
                {
                    cloned.AddAlphaOverwrite(kv.Key, bytes);
                }
            }
            return cloned;
        }

        /// <summary>
        /// Record the current state as the 'don't delete this' state
        /// </summary>
        public void SaveState()
        {
            // Going through Clone gives new entry objects, so later count changes do not alter the
            // saved state; the images themselves are shared.
            _previousState = ((TextureCache)Clone())._cacheData;
        }

        /// <summary>
        /// Restore the state of the list to the previously saved state
        /// </summary>
        public void RestoreState()
        {
			// The saved entries are copied, so further changes leave the saved state as it is and a
			// later restore brings it back again.
			_cacheData = _previousState.ConvertAll(d => new TextureCacheData { Name = d.Name, Image = d.Image, Count = d.Count });
        }

		/// <summary>
		/// Reset all the counters
		/// </summary>
		public void ResetCounters()
        {
            for (var i = 0; i < NumberOfTextures; i++)
            {
                _cacheData[i].Count = 0;
            }
        }
        
        /// <summary>
        /// Count the number of times the texture has been called
        /// </summary>
        /// <param name="textureName">The texture name</param>
        public void AddCount(string textureName)
        {
            textureName = textureName.ToLower();
            int textureIndex = FindTexture(textureName);
            if (textureIndex != -1) 
				_cacheData[textureIndex].Count++;
		}

        /// <summary>
        /// Get the count for the number of usages of a texture
        /// </summary>
        /// <param name="textureName">The texture name</param>
        /// <returns>The usage count, or 0 if not cached</returns>
        public int GetCount(string textureName)
        {
            textureName = textureName.ToLower();
            int textureIndex = FindTexture(textureName);
            return textureIndex != -1 ? _cacheData[textureIndex].Count : 0;
        }

        /// <summary>
        /// Remove all texture images with no count
        /// </summary>
        public void RemoveUnused()
        {
            for (var i = 0; i < NumberOfTextures; i++)
            {
                if (_cacheData[i].Count == 0)
                {
                    _cacheData.RemoveAt(i);
                    // Stepping back after RemoveAt makes the next pass look at the element that
                    // moved into this slot.
                    i--;
                }
            }
        }

        /// <summary>
        /// Add alpha overwrite to be applied later
        /// </summary>
        /// <param name="textureName">The texture name</param>
        /// <param name="alphaBytes">The alpha channel data</param>
        public void AddAlphaOverwrite(string textureName, byte[] alphaBytes)
        {
            var tn = textureName.ToLower();
            // Each name can hold several overwrites; they are applied in the order added.
            _alphaOverwriteDict.TryAdd(tn, []);
            _alphaOverwriteDict[tn].Add(alphaBytes);
        }

        /// <summary>
        /// Add the texture to the cache
        /// </summary>
        /// <param name="textureName">The name of the texture</param>
        /// <param name="textureImage">The texture image</param>
        /// <param name="count">The initial usage count</param>
        public void AddTexture(string textureName, ITextureImage textureImage, int count = 1)
        {
            textureName = textureName.ToLower();
            int textureIndex = FindTexture(textureName);
            // An existing entry keeps its count; only a new entry takes the given count.
            if (textureIndex != -1)
            {
                // overwrite - we may have update the image
                _cacheData[textureIndex].Image = textureImage;
            }
            else
            {
                // add new
                _cacheData.Add(new()
                {
                    Name = textureName,
                    Image = textureImage,
                    Count = count
                });
            }
        }

        private void ClearInProgress(string t)
        {
            lock (_inProgressList)
            {
                _inProgressList.Remove(t);
            }
        }

        /// <summary>
        /// Blocks while another thread is loading the same name, then returns its index if it has
        /// been cached; otherwise claims the name and returns -1, leaving the caller to call
        /// ClearInProgress.
        /// </summary>
        private int CheckInProgress(string t)
        {
            while (true)
            {
                lock (_inProgressList)
                {
                    if (!_inProgressList.Contains(t))
                    {
                        var i = FindTexture(t);
                        if (i != -1)
                        {
                            return i;
                        }
                        _inProgressList.Add(t);
                        return -1;
                    }
                }
                // Wait a while for the in progress to complete
                Thread.Sleep(250);
            }
        }
        /// <summary>
        /// Retrieve the texture
        /// </summary>
        /// <param name="textureName">The texture name</param>
        /// <param name="initialPath">The path to start searching from</param>
        /// <param name="livery">The livery to search</param>
        /// <returns>The texture image</returns>
		public ITextureImage? GetTextureImage(string textureName, string initialPath, string livery)
        {
            if (textureName == null)
            {
                return null;
            }
            textureName = textureName.ToLower();
            int textureIndex = FindTexture(textureName);
            if (textureIndex != -1)
            {
                AddCount(textureName);
                return _cacheData[textureIndex].Image;
            }

            // Load texture image
            return LoadTextureImage(textureName, initialPath, livery);
        }

        private ITextureImage? LoadTextureImage(string textureName, string initialPath, string livery)
        {
            var t = CheckInProgress(textureName);
			if (t != -1)
			{
				AddCount(textureName);
				return _cacheData[t].Image;
			}

			var path = _textureSearcher.FindTexture(textureName, initialPath, livery, false);
            if (path != null)
            {
                var tex = _textureReader.Read(path);
                if (tex != null)
                {
                    lock (_inProgressList)
                    {
                    _cacheData.Add(new()
                    {
                        Name = textureName,
                        Image = tex,
                        Count = 1
                    });
                    }

					// The in-progress mark is cleared before the alpha overwrite is applied, so a
					// waiting thread can get the image before its alpha has been changed.
					ClearInProgress(textureName);
                    ApplyAlphaOverwrite(textureName, tex);

					return tex;
                }
            }

			// Runs when no path or no image is found, so waiting threads are released and try to
			// load the name themselves.
			ClearInProgress(textureName);

			return null;
		}

        private void ApplyAlphaOverwrite(string textureName, ITextureImage tex)
        {
            var tn = textureName.ToLower();
            if (_alphaOverwriteDict.TryGetValue(tn, out var value))
            {
                foreach (var bytes in value)
                {
                    tex.SetChannel(TextureChannel.A, bytes, true);
                }
            }

        }

        public List<ITextureImage>? GetTextureImageCube(string textureName, string initialPath, string livery)
        {
            if (textureName == null)
            {
                return null;
            }
            textureName = textureName.ToLower();
            // The count goes up before the lookup, but only for a name already cached; cube
            // textures are read anew each call and never stored.
            AddCount(textureName);

			var path = _textureSearcher.FindTexture(textureName, initialPath, livery, false);
			if (path != null)
            {
                if (_cubeTextureReader.Validate(path))
                {
                    var tex = _cubeTextureReader.ReadCube(path);
                    return tex;
                }
            }

            return null;
        }

        /// <summary>
        /// Get a list of textures which are more than 98% similar
        /// </summary>
        /// <returns>Duplicate texture names mapped to the texture they duplicate</returns>
        public Dictionary<string, string> GetDuplicateTextures()
        {
            var list = new Dictionary<string, string>();
            for (int i = 0; i < NumberOfTextures; i++)
            {
                // Names already marked as duplicates are skipped, so each duplicate maps to the
                // first earlier texture it matches and never acts as a source.
                if (list.ContainsKey(_cacheData[i].Name))
                {
                    continue;
                }

                for (int j = i + 1; j < NumberOfTextures; j++)
                {
                    if (list.ContainsKey(_cacheData[j].Name))
                    {
                        continue;
                    }

                    // Entries with a similarity score above 0.98 count as duplicates; the later
                    // texture becomes the key.
                    if (_cacheData[i].Image!.Compare(_cacheData[j].Image, 20, 80, false) > 0.98)
                    {
                        list.Add(_cacheData[j].Name, _cacheData[i].Name);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Remove the texture from the cache. Intended for handling duplicates
        /// </summary>
        /// <param name="textureName">The texture name</param>
        public void RemoveTexture(string textureName)
        {
            // The name is lower-cased inside FindTexture, so any case matches.
            int index = FindTexture(textureName);
            if (index != -1)
            {
                _cacheData.RemoveAt(index);
            }
        }

        /// <summary>
        /// Find Texture within the list
        /// </summary>
        /// <param name="tex">The texture name</param>
        /// <returns>The index of the texture, or -1 if not found</returns>
        private int FindTexture(string tex)
        {
            tex = tex.ToLower();
            for (var i = 0; i < NumberOfTextures; i++)
            {
                if (_cacheData[i].Name == tex)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Clear the current texture list
        /// </summary>
        public void Clear(bool clearAlphaOverwrite = false)
        {
            _cacheData.Clear();
            if (clearAlphaOverwrite)
            {
                _alphaOverwriteDict.Clear();
            }
        }

        public void AddTempSearchPath(List<string> folders)
        {
            _textureSearcher.AddTempSearchPath(folders);
        }

        public void ClearTempSearchPath()
        {
            _textureSearcher.ClearTempSearchPath();
        }

        public Dictionary<string, ITextureImage?> GetCachedTextures()
        {
            Dictionary<string, ITextureImage?> dict = [];
            for (int i = 0; i < NumberOfTextures; i++)
            {
                dict.Add(_cacheData[i].Name, _cacheData[i].Image);
            }
            return dict;
        }

        public Dictionary<string, List<byte[]>> GetAlphaOverwriteData()
        {
            // Returns the live dictionary, not a copy, so changes by the caller affect the cache.
            return _alphaOverwriteDict;
        }
    }
}
