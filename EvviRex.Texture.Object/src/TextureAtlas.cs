#nullable enable
using System.Collections.Generic;
using System.Drawing;
using EvviRex.Interfaces.Interfaces;
using System;
using System.Drawing.Drawing2D;

namespace EvviRex.Texture.Object
{
    /// <summary>
    /// Class to create a texture atlas from a set of input files
    /// </summary>
    public class TextureAtlas
    {
        // The base size of each texture
        private readonly TextureSize _baseSize;
        // the offset location of the left, top corner of the texture in the atlas
        private Point Offset { get; }
        // the size of the current atlas section
        private TextureSize Size { get; }
        // the texture to put in this atlas
        private ITextureImage? Texture { get; set; }
        // and child atlasses
        private List<TextureAtlas> Children { get; }
        // Rotated indicates a texture that has had to be rotated 90 degrees to fit within this atlas
        private bool Rotated { get; set; }

        /// <summary>
        /// A root atlas section covering the whole sheet; its size is also the base that child
        /// offsets and scales are divided by.
        /// </summary>
        public TextureAtlas(TextureSize size)
        {
            _baseSize = size;
            Size = size;
            Offset = new Point(0, 0);
            Texture = null;
            Children = [];
            Rotated = false;
        }

        /// <summary>
        /// Child sections keep the root base size so every reported offset and scale stays relative
        /// to the whole sheet.
        /// </summary>
        private TextureAtlas(TextureSize size, Point offset, TextureSize baseSize)
        {
            _baseSize = baseSize;
            Size = size;
            Offset = offset;
            Texture = null;
            Children = [];
            Rotated = false;
        }

        /// <summary>
        /// AddTexture attempts to fit a texture within this atlas or one of its children
        /// </summary>
        /// <param name="texture">The texture image to fit</param>
        /// <param name="rotated">If the texture has been forced to be rotated</param>
        /// <param name="scale">Scale the texture will occupy within the atlas</param>
        /// <param name="offset">The offset of the corner of the texture within the atlas</param>
        /// <returns>True if the texture was fitted</returns>
        public bool AddTexture(ITextureImage texture, bool rotated, out PointF scale, out PointF offset)
        {
            // has to be fitted in this atlas
            if (Texture == null)
            {
                if (!rotated)
                {
                    // texture fits in correct orientation
                    if (texture.Width <= Size.Width && texture.Height <= Size.Height)
                    {
                        Texture = texture;
                        // if there's space to the right add a child atlas to handle this
                        if (Size.Width > Texture.Width)
                        {
                            // The right-hand child is only as tall as the placed texture, while
                            // the lower child below spans the full width, so the two free areas
                            // never overlap.
                            Children.Add(new TextureAtlas(
                                new TextureSize(Size.Width - texture.Width,
                                                Texture.Height),
                                                 new Point(Offset.X + Texture.Width, Offset.Y),
                                                _baseSize));
                        }

                        if (Size.Height > Texture.Height)
                        {
                            Children.Add(new TextureAtlas(
                                new TextureSize(Size.Width,
                                                Size.Height - Texture.Height),
                                new Point(Offset.X, Offset.Y + Texture.Height),
                                _baseSize));
                        }

                        // Offset and scale are fractions of the full atlas size, not of this
                        // section; a 128x64 texture at (256, 0) in 512x512 gives offset (0.5, 0)
                        // and scale (0.25, 0.125).
                        offset = new PointF((float)Offset.X / _baseSize.Width, (float)Offset.Y / _baseSize.Height);
                        scale = new PointF((float)texture.Width / _baseSize.Width, (float)texture.Height / _baseSize.Height);
                        return true;
                    }
					
					// texture doesn't fit
                    scale = new PointF(1, 1);
                    offset = new Point(0, 0);
                    return false;
                }

                // texture doesn't fit rotated either
                if (texture.Width > Size.Height || texture.Height > Size.Width)
                {
					scale = new PointF(1, 1);
					offset = new Point(0, 0);
					return false;
				}

                // rotated orientation (and so width and height swapped)
                Rotated = true;
                // The stored image is rotated then flipped, so its width and height are swapped
                // relative to the input and the child splits below use the swapped sizes.
                Texture = texture.RotateClockwise().VerticalFlip();
                if (Size.Width > Texture.Width)
                {
                    Children.Add(new TextureAtlas(
                        new TextureSize(Size.Width - Texture.Width,
                                        Texture.Height),
                                        new Point(Offset.X + Texture.Width, Offset.Y),
                                        _baseSize));
                }

                if (Size.Height > Texture.Height)
                {
                    Children.Add(new TextureAtlas(
                        new TextureSize(Size.Width,
                                        Size.Height - Texture.Height),
                        new Point(Offset.X, Offset.Y + Texture.Height),
                        _baseSize));
                }

                offset = new PointF((float)Offset.X / _baseSize.Width, (float)Offset.Y / _baseSize.Height);
                // Scale uses the swapped dimensions because the texture lies sideways; a 64x32
                // texture in a 512x512 base gives scale (0.0625, 0.125).
                scale = new PointF((float)texture.Height / _baseSize.Width, (float)texture.Width / _baseSize.Height);
                return true;
            }

            // and we already have a texture, so walk through children looking for a fit
            foreach (var child in Children)
            {
                // Children are tried in insertion order, so the right-hand strip is filled before
                // the space below.
                if (child.AddTexture(texture, rotated, out scale, out offset))
                {
                    return true;
                }
            }
            scale = new PointF(1, 1);
            offset = new Point(0, 0);
            return false;
        }

        /// <summary>
        /// The generated texture image
        /// </summary>
        public TextureImage TextureImage
        {
            get
            {
                // The sheet is built fresh on every read at this node's size, with unfilled areas
                // left black.
                TextureImage tex = new(Size.Width, Size.Height, Color.Black);
                InsertTexture(tex);
                return tex;
            }
        }

        private void InsertTexture(TextureImage tex)
        {
            if (Texture != null)
            {
                tex.Insert(Texture, Offset);
            }
            foreach (var child in Children)
            {
                child.InsertTexture(tex);
            }
        }
    }
}
