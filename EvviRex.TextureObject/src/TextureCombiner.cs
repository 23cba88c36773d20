/*
 * Packs textures into a growing list of fixed-size atlases. For each texture it returns the atlas
 * index, plus the scale and offset that place its coordinates in that atlas.
 */
using System.Collections.Generic;
using System.Drawing;

namespace EvviRex.TextureObject
{
    public class TextureCombiner
    {
        /// <summary>
        /// Atlases in creation order; an index into this list is what AddTexture returns. The
        /// constructor adds one, so the list is never empty.
        /// </summary>
        private readonly List<TextureAtlas> mTextures;
        private readonly TextureSize mSize;

        public TextureCombiner(TextureSize size)
        {
            mSize = size;
            mTextures = new List<TextureAtlas>();
            mTextures.Add(new TextureAtlas(mSize));
        }

        /// <summary>
        /// Builds a new list on every read, in atlas order, so positions match the indices
        /// AddTexture returned.
        /// </summary>
        public List<TextureImage> TextureImages
        {
            get
            {
                List<TextureImage> texImages = new List<TextureImage>();
                foreach (var tex in mTextures)
                {
                    texImages.Add(tex.TextureImage);
                }
                return texImages;
            }
        }

        /// <summary>
        /// Tries each existing atlas first unrotated, then rotated, and the first success wins. The
        /// atlas scale is divided by the repeat counts, e.g. scale 0.5 with repeat.X 2 gives 0.25.
        /// </summary>
        public int AddTexture(TextureImage tex, Point repeat, out PointF scale, out PointF offset, out bool rotated)
        {
            rotated = false;
            foreach (TextureAtlas atlas in mTextures)
            {
                if (atlas.AddTexture(tex, false, out scale, out offset))
                {
                    scale.X /= repeat.X;
                    scale.Y /= repeat.Y;
                    return (mTextures.IndexOf(atlas));
                }
                else if (atlas.AddTexture(tex, true, out scale, out offset))
                {
                    // Rotation swaps the axes, so X is divided by the vertical repeat and Y by the
                    // horizontal one.
                    scale.X /= repeat.Y;
                    scale.Y /= repeat.X;
                    rotated = true;
                    return (mTextures.IndexOf(atlas));
                }
            }

            // If no atlas fits, a fresh one is tried unrotated only. If even that fails, the new
            // atlas is dropped and -1 is returned.
            TextureAtlas newAtlas = new TextureAtlas(mSize);
            if (newAtlas.AddTexture(tex, false, out scale, out offset))
            {
                scale.X /= repeat.X;
                scale.Y /= repeat.Y;
                mTextures.Add(newAtlas);
                return (mTextures.IndexOf(newAtlas));
            }
            return (-1);
        }
    }
}
