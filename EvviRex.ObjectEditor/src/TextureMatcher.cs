/*
 * Batch step that swaps each material texture for a similar-looking image from a folder. Perform
 * loads every readable file of TextureFolder, then compares each material texture with the loaded
 * images using Tolerance. A texture is replaced by the file name of the first image scoring above
 * MinimumMatch.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using EvviRex.ObjectModel3D;
using EvviRex.TextureLoader;
using EvviRex.TextureObject;

namespace EvviRex.ObjectEditor
{
    public class TextureMatcher : BatchOperator
    {

        [Description("The texture folder that contains the textures to match with.")]
        public string TextureFolder { get; set; }
        [Description("The tolerance when comparing pixel values.")]
        public int Tolerance { get; set; }
        [Description("The minimum match required between two texture files (1.0 means all pixels need to match within the given tolerance.")]
        public double MinimumMatch { get; set; }

        #region Public Constructors
        public TextureMatcher()
        {
            // Defaults are a pixel tolerance of 20 and a required match of 85%.
            Tolerance = 20;
            MinimumMatch = 0.85;
        }

        #endregion Public Constructors

        #region Public Methods

        public override string ToString()
        {
            return "Match textures";
        }

        public void Register()
        {
        }

        public bool AllowMultipleInstances()
        {
            return false;
        
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            AllTextureLoader loader = new AllTextureLoader();
            Dictionary<TextureImage, string> textures = new Dictionary<TextureImage,string>();
            string[] files = Directory.GetFiles(TextureFolder);
            int count = 0;
            foreach (string file in files)
            {
                TextureImage image = loader.Read(file);
                // Files the loader cannot read come back as null and are skipped.
                if (image != null)
                {
                    textures.Add(image, Path.GetFileName(file));
                }
                count++;
            }

            foreach (Material mat in obj.MaterialList)
            {
                foreach (string texture in mat.GetTextures())
                {
                    TextureImage t1 = obj.GetTextureImage(texture);
                    foreach (TextureImage t2 in textures.Keys)
                    {
                        // The score must be strictly above MinimumMatch. The first image that
                        // passes, in the dictionary's enumeration order, replaces the texture, and
                        // the loop moves on to the next texture.
                        if (t2.Compare(t1, Tolerance) > MinimumMatch)
                        {
                            mat.ReplaceTexture(texture, textures[t2]);
                            break;
                        }
                    }
                }
            }
        }
        #endregion Public Methods

    }
}
