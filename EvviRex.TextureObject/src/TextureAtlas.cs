/*
 * Packs images into one atlas by recursively splitting free space. Each node covers a rectangle of
 * the base atlas, holds at most one image, and after placing it adds up to two child nodes for the
 * leftover strips. AddTexture walks the tree depth-first to the first empty node that fits and
 * returns the placement as fractions of the base size. TextureImage then paints each placed image
 * into a black canvas.
 */
using System.Collections.Generic;
using System.Drawing;

namespace EvviRex.TextureObject
{
    public class TextureAtlas
    {
        /// <summary>
        /// Size of the whole atlas, shared by every node, so offsets and scales are normalized
        /// against the full atlas rather than the node.
        /// </summary>
        private readonly TextureSize mBaseSize;
        private readonly TextureSize mSize;
        /// <summary>
        /// Top-left corner of this node's region in base-atlas pixels, not relative to the parent.
        /// </summary>
        private Point mOffset;
        private TextureImage mTexture;
        private readonly List<TextureAtlas> mChildren;

        private bool mRotated;

        public TextureAtlas(TextureSize size)
        {
            mBaseSize = size;
            mSize = size;
            mOffset = new Point(0, 0);
            mTexture = null;
            mChildren = new List<TextureAtlas>();
            mRotated = false;
        }

        private TextureAtlas(TextureSize size, TextureSize basesize)
        {
            mBaseSize = basesize;
            mSize = size;
            mOffset = new Point(0, 0);
            mTexture = null;
            mChildren = new List<TextureAtlas>();
            mRotated = false;
        }

        private TextureAtlas(TextureSize size, Point offset, TextureSize basesize)
        {
            mBaseSize = basesize;
            mSize = size;
            mOffset = offset;
            mTexture = null;
            mChildren = new List<TextureAtlas>();
            mRotated = false;
        }

        public TextureSize Size { get { return mSize; } }
        public Point Offset { get { return mOffset; } }
        public TextureImage Texture { get { return mTexture; } }
        public List<TextureAtlas> Children { get { return mChildren; } }

        public bool Rotated { get { return mRotated; } }

        /// <summary>
        /// On success returns true, with offset and scale as fractions of the base size. On failure
        /// returns false, with scale (1,1) and offset (0,0). With rotated set, only the rotated
        /// orientation is tried.
        /// </summary>
        public bool AddTexture(TextureImage texture, bool rotated, out PointF scale, out PointF offset)
        {
            if (Texture == null)
            {
                if (!rotated)
                {
                    if (texture.Size.Width <= mSize.Width && texture.Size.Height <= mSize.Height)
                    {
                        mTexture = texture;
                        // Example: placing 100x50 in an empty 256x256 root adds a 156x50 right
                        // strip at (100,0) and a 256x206 bottom strip at (0,50), and these never
                        // overlap.
                        if (mSize.Width > Texture.Size.Width)
                        {
                            mChildren.Add(new TextureAtlas(new TextureSize(mSize.Width - texture.Size.Width, Texture.Size.Height),
                                new Point(mOffset.X + Texture.Size.Width, mOffset.Y), mBaseSize));
                        }
                        if (mSize.Height > Texture.Size.Height)
                        {
                            mChildren.Add(new TextureAtlas(new TextureSize(mSize.Width, mSize.Height - Texture.Size.Height),
                                new Point(mOffset.X, mOffset.Y + Texture.Size.Height), mBaseSize));
                        }
                        // For that example, offset is (0,0) and scale is (100/256, 50/256) =
                        // (0.390625, 0.1953125).
                        offset = new PointF(mOffset.X / (float)mBaseSize.Width, mOffset.Y / (float)mBaseSize.Height);
                        scale = new PointF(texture.Size.Width / (float)mBaseSize.Width, texture.Size.Height / (float)mBaseSize.Height);
                        return true;
                    }
                    scale = new PointF(1.0f, 1.0f);
                    offset = new Point(0, 0);
                    return false;
                }
                else
                {
                    // The fit test swaps the node's dimensions, while the split below uses the
                    // stored image's size after Rotate and VerticalFlip.
                    if (texture.Size.Width <= mSize.Height && texture.Size.Height <= mSize.Width)
                    {
                        mRotated = true;
                        mTexture = texture.Rotate().VerticalFlip();
                        if (mSize.Width > Texture.Size.Width)
                        {
                            mChildren.Add(new TextureAtlas(new TextureSize(mSize.Width - Texture.Size.Width, Texture.Size.Height),
                                new Point(mOffset.X + Texture.Size.Width, mOffset.Y), mBaseSize));
                        }
                        if (mSize.Height > Texture.Size.Height)
                        {
                            mChildren.Add(new TextureAtlas(new TextureSize(mSize.Width, mSize.Height - Texture.Size.Height),
                                new Point(mOffset.X, mOffset.Y + Texture.Size.Height), mBaseSize));
                        }
                        offset = new PointF(mOffset.X / (float)mBaseSize.Width, mOffset.Y / (float)mBaseSize.Height);
                        // Scale uses the incoming image's height over base width and its width
                        // over base height, which is its footprint once rotated.
                        scale = new PointF(texture.Size.Height / (float)mBaseSize.Width, texture.Size.Width / (float)mBaseSize.Height);
                        return true;
                    }
                    scale = new PointF(1.0f, 1.0f);
                    offset = new Point(0, 0);
                    return false;
                }
            }
            else
            {
                // An occupied node delegates to its children in insertion order, right strip
                // before bottom strip, and the first child that accepts wins.
                foreach (TextureAtlas child in Children)
                {
                    if (child.AddTexture(texture, rotated, out scale, out offset)) return true;
                }
                scale = new PointF(1.0f, 1.0f);
                offset = new Point(0, 0);
                return false;
            }
        }

        public TextureImage TextureImage
        {
            get
            {
                // The canvas has this node's size but offsets are absolute, so read this on the
                // root to get the full atlas. Uncovered areas stay black.
                var image = new TextureImage(Size.Width, Size.Height, Color.Black);
                InsertTexture(image);
                return image;
            }
        }

        private void InsertTexture(TextureImage tex)
        {
            if (Texture != null)
            {
                tex.Insert(Texture, Offset);
            }
            foreach (TextureAtlas child in Children)
            {
                child.InsertTexture(tex);
            }
        }


    }
}
