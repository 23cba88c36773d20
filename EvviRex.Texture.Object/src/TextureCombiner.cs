#nullable enable
using EvviRex.Interfaces.Interfaces;
using System.Collections.Generic;
using System.Drawing;
using System;

namespace EvviRex.Texture.Object
{
    /// <summary>
    /// The Texture Combiner class handles combining multiple textures into a set of larger
    /// sized textures as demanded by the size input. To achieve this we use the class
    /// TextureAtlas
    /// </summary>
    public class TextureCombiner
    {
        /// <summary>
        /// Atlas sheets in creation order; the index returned by AddTexture refers to this list.
        /// </summary>
        private readonly List<TextureAtlas> mTextures;
        private readonly TextureSize mSize;

        public TextureCombiner(TextureSize size)
        {
            mSize = size;
            mTextures = [new TextureAtlas(mSize)];
        }

        /// <summary>
        /// The method to add a texture into the set of atlasses.
        /// For now a very basic strategy is followed
        /// </summary>
        /// <param name="tex">The texture image</param>
        /// <param name="repeat">The number of times the texture repeats in each direction</param>
        /// <param name="scale">Scale the texture occupies within the atlas</param>
        /// <param name="offset">Offset of the texture within the atlas</param>
        /// <param name="rotated">If the texture had to be rotated to fit</param>
        /// <returns>index of the atlas that has been created</returns>
        public int AddTexture(ITextureImage tex, Point repeat, out PointF scale, out PointF offset, out bool rotated)
        {
            rotated = false;
            foreach (var atlas in mTextures)
            {
                // Each existing sheet is tried upright first, then rotated, before the next sheet
                // is tried.
                if (atlas.AddTexture(tex, false, out scale, out offset))
                {
                    // Scale is divided by the repeat count so a tiled texture fits in its area;
                    // repeat (2, 1) halves X. A zero repeat would make the scale infinite.
                    scale.X /= repeat.X;
                    scale.Y /= repeat.Y;
                    return mTextures.IndexOf(atlas);
                }
                if (atlas.AddTexture(tex, true, out scale, out offset))
                {
                    // When rotated the repeat axes are swapped to match the turned texture.
                    scale.X /= repeat.Y;
                    scale.Y /= repeat.X;
                    rotated = true;
                    return mTextures.IndexOf(atlas);
                }
            }
            // adding the new texture failed so create a new atlas and try again
            TextureAtlas newAtlas = new(mSize);
            // A new sheet is only tried upright; a texture larger than the sheet returns -1 and
            // the scale and offset are (1, 1) and (0, 0).
            if (newAtlas.AddTexture(tex, false, out scale, out offset))
            {
                scale.X /= repeat.X;
                scale.Y /= repeat.Y;
                mTextures.Add(newAtlas);
                return mTextures.IndexOf(newAtlas);
            }

            // we've stuffed up - texture doesn't fit within the atlas size ... give up
            return -1;
        }

        /// <summary>
        /// Return a list of combined texture images
        /// </summary>
        public List<TextureImage> TextureImages
        {
            get
            {
				List<TextureImage> imgs = [];
                foreach (var atlas in mTextures)
                {
                    imgs.Add(atlas.TextureImage);
                }
                return imgs;
            }
        }
    }
}
