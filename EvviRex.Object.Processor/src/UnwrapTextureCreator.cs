/*
 * Renders a model's UV layout into an image. Triangles are drawn at their texture coordinates,
 * filled, outlined or both, in configurable colours. Public Create overloads gather either the
 * parts whose material uses a given texture or a single part, and then share one drawing routine
 * that returns the bitmap as an ITextureImage. MaskMode switches the colours so UV-covered areas
 * are drawn in one colour on black.
 */
using EvviRex.Object.DataModel;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Texture.Object;
using System;
using System.Collections.Generic;
using System.Drawing;
using Color = System.Drawing.Color;

namespace EvviRex.Object.Processor
{
    public class UnwrapTextureCreator
    {
        public int Width { get; set; } = 2048;
        public int Height { get; set; } = 2048;
        public bool RenderEdges { get; set; } = true;
        public bool RenderPolygons { get; set; } = true;
        public int EdgeWidth { get; set; } = 1;
        public Color ClearColor { get; set; } = Color.White;
        public Color EdgeColor { get; set; } = Color.Black;
        public Color PolygonColor { get; set; } = Color.LightBlue;

        /// <summary>
        /// Sets fill and edge to the same colour on a black background, so the result is a
        /// two-colour coverage mask. This has to be called before Create.
        /// </summary>
        public void MaskMode(Color maskColor)
        {
            this.ClearColor = Color.Black;
            this.EdgeColor = maskColor;
            this.PolygonColor = maskColor;
        }

        private static List<MeshPart> SelectPartsWithTexture(ObjectModel objectModel, string texture)
        {
            List<MeshPart> matchingParts = new List<MeshPart>();

            foreach (var part in objectModel.ModelPartList)
            {
                // Parts are matched by their material. The cast assumes every matching part is a
                // MeshPart.
                if (part.Material.HasTexture(texture))
                    matchingParts.Add((MeshPart)part);
            }

            return matchingParts;
        }

        public ITextureImage Create(ObjectModel objectModel, string texture)
        {
            var parts = SelectPartsWithTexture(objectModel, texture);
            return this.Create(parts);
        }

        public ITextureImage Create(MeshPart part)
        {
            var parts = new List<MeshPart>
            {
                part
            };
            return this.Create(parts);
        }

        private ITextureImage Create(List<MeshPart> parts)
        {
            // Create empty image and get graphics stuff
            using (Bitmap bmp = new Bitmap(this.Width, this.Height))
            {
                using (Graphics graph = Graphics.FromImage(bmp))
                {
                    // Clear image
                    graph.Clear(this.ClearColor);

                    // Create brushes / pens
                    Pen pen = new Pen(this.EdgeColor, this.EdgeWidth);
                    // Pen and brush are created once and reused for every triangle of every part.
                    Brush brush = new SolidBrush(this.PolygonColor);

                    // Loop all parts (3d mesh parts that are linked to texture)
                    foreach (MeshPart part in parts)
                    {
                        // Record indices of part
                        uint[] indices = part.IndexArray;

                        // Record texture coordinates of part
                        float[] texCoords = part.TextureCoordinateArray;

                        // Create point positions
                        Point[] points = new Point[3];

                        // Loop all triangles in part
                        for (int i = 0; i < part.NumberOfTriangles; ++i)
                        {
                            // For all points in triangle
                            for (int j = 0; j < 3; ++j)
                            {
                                // Calculate point position in pixels
                                uint index = indices[3 * i + j];

                                // Coordinates are clamped to plus or minus 10000 before scaling,
                                // which keeps the product within Int32 range: 10000 times 2047 is
                                // about 20.5 million.
                                float x = Math.Max(-10000, Math.Min(10000, texCoords[2 * index + 0]));
                                float y = Math.Max(-10000, Math.Min(10000, texCoords[2 * index + 1]));

                                // U maps to 0..Width-1 and V is flipped so V=0 lands on the bottom
                                // row. With 2048 by 2048, u=0.5 gives 1023.5, which
                                // Convert.ToInt32 rounds to even as 1024, and v=0.25 gives
                                // 0.75*2047=1535.25, which becomes 1535.
                                points[j].X = Convert.ToInt32(x * (this.Width - 1));
                                points[j].Y = Convert.ToInt32((1.0f - y) * (this.Height - 1));
                            }

                            // Draw polygon
                            if (this.RenderPolygons)
                                graph.FillPolygon(brush, points);

                            // Draw edges
                            if (this.RenderEdges)
                                graph.DrawPolygon(pen, points);
                        }
                    }
                }

                // The image is built from the bitmap before the using block disposes it.
                return TextureImage.FromBitmap(bmp);
            }
        }
    }
}
