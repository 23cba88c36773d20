/*
 * Replaces a model's material textures with look-alike image files from a folder. Perform first
 * reads every readable file in TextureFolder into a dictionary keyed by image. It then compares
 * each material texture, as loaded through the texture cache, against those images using the two
 * pixel tolerances, and repoints the material at the first file whose match score exceeds
 * MinimumMatch.
 */
using EvviRex.Object.DataModel;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Texture.Reader;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.Object.Processor
{
    public class TextureMatcher : BatchOperator
    {
        private ITextureCache textureCache;

        public TextureMatcher(ITextureCache textureCache) : base("Match textures")
        {
            this.textureCache = textureCache;
            // Defaults: differences within 20 count as matching pixels, differences beyond 80
            // count as a mismatch, and a score above 0.85 is required.
            this.ToleranceInner = 20;
            this.ToleranceOuter = 80;
            this.MinimumMatch = 0.85;
        }

        [Description("The texture folder that contains the textures to match with.")]
        public string TextureFolder { get; set; }

        [Description("The inner tolerance when comparing pixel values. When the value difference is within the inner tolerance the pixels are considered to be the same.")]
        public int ToleranceInner { get; set; }

        [Description("The outer tolerance when comparing pixel values. When the value difference is outside the outer tolerance the two textures are not the same.")]
        public int ToleranceOuter { get; set; }

        [Description("The minimum match required between two texture files (1.0 means all pixels need to match within the given tolerance.")]
        public double MinimumMatch { get; set; }

        public override void Perform(ObjectModel objectModel, Scenery scenery)
        {
            var reader = new AllTextureReader();
            var textures = new Dictionary<ITextureImage, string>();

            foreach (var file in Directory.GetFiles(this.TextureFolder))
            {
                var tex = reader.Read(file);
                // Files the reader cannot decode come back null and are left out.
                if (tex != null)
                    textures.Add(tex, Path.GetFileName(file));
            }

            foreach (var mat in objectModel.MaterialList)
            {
                foreach (var tex in mat.GetTextures())
                {
                    ITextureImage tex1 = TextureHelper.GetTextureImage(tex, objectModel, this.textureCache);
                    foreach (var tex2 in textures.Keys)
                    {
                        // The score must be strictly greater than MinimumMatch. The first
                        // qualifying image in dictionary enumeration order wins, and break stops
                        // the search for that texture.
                        if (tex2.Compare(tex1, this.ToleranceInner, this.ToleranceOuter) > this.MinimumMatch)
                        {
                            mat.ReplaceTexture(tex, textures[tex2]);
                            break;
                        }
                    }
                }
            }
        }
    }
}
