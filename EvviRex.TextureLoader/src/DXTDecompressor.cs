/*
 * Decodes DXT1, DXT3 and DXT5 block data from a stream into a buffer of four bytes per pixel and
 * assigns it to the texture's Data. Blocks are read as 4×4 tiles in row-major order. Each tile
 * holds an optional 8-byte alpha part followed by an 8-byte colour part. Every block is read even
 * when storeData is false, so callers can use this to step over a level. The stream must already
 * sit at the first block.
 */
using EvviRex.TextureObject;
using System;
using System.IO;

namespace EvviRex.TextureLoader
{
    public class DXTDecompressor
    {
        public static void ReadDXTData(BinaryReader dxt, TextureImage tex, BMPLoader.BMPCompression compression, int width, int height, bool storeData)
        {
            // Sized from the width and height passed in, which describe the level being read
            // rather than the texture.
            var dst = new byte[4 * width * height];
            byte[,] colors = new byte[4, 4];
            byte[] alpha = new byte[8];

            // DXT2 and DXT4 leave tex.DXTCompression unchanged.
            if (compression == BMPLoader.BMPCompression.DXT1)
                tex.DXTCompression = DXTCompression.DXT1;
            else if (compression == BMPLoader.BMPCompression.DXT3)
                tex.DXTCompression = DXTCompression.DXT3;
            else if (compression == BMPLoader.BMPCompression.DXT5)
                tex.DXTCompression = DXTCompression.DXT5;

            for (int y = 0; y < height; y += 4)
            {
                for (int x = 0; x < width; x += 4)
                {
                    ulong a = 0;

                    // Compares FourCC values numerically: DXT2 to DXT5 carry an 8-byte alpha part,
                    // DXT1 does not.
                    if (compression > BMPLoader.BMPCompression.DXT1)
                    {
                        // Read alpha values(8 bytes)
                        a = dxt.ReadUInt64();
                    }

                    // Read color values(8 bytes)
                    ushort c0 = dxt.ReadUInt16();
                    ushort c1 = dxt.ReadUInt16();

                    uint c = dxt.ReadUInt32();

                    // Expands 5-6-5 colours. Index 0 takes the low five bits shifted up 3, index 1
                    // the middle six bits moved to bits 2–7, and index 2 the top five bits moved
                    // to bits 3–7; 0xFFFF gives 248, 252, 248.
                    colors[0, 0] = (byte)((c0 & 31) << 3);
                    colors[0, 1] = (byte)((c0 & 2016) >> 3);
                    colors[0, 2] = (byte)((c0 & 63488) >> 8);
                    colors[0, 3] = 0xFF;

                    colors[1, 0] = (byte)((c1 & 31) << 3);
                    colors[1, 1] = (byte)((c1 & 2016) >> 3);
                    colors[1, 2] = (byte)((c1 & 63488) >> 8);
                    colors[1, 3] = 0xFF;

                    // Only DXT4 and DXT5 build an interpolated alpha table from the first two
                    // bytes of the alpha part.
                    if (compression > BMPLoader.BMPCompression.DXT3)
                    {
                        alpha[0] = (byte)(a & 0xFF);
                        alpha[1] = (byte)((a & 0xFF00) >> 8);

                        if (alpha[0] >= alpha[1])
                        {
                            // Eight-value mode with rounding: alpha0 70 and alpha1 0 give alpha[2]
                            // = (420 + 3) / 7 = 60.
                            alpha[2] = (byte)((6 * alpha[0] + 1 * alpha[1] + 3) / 7);
                            alpha[3] = (byte)((5 * alpha[0] + 2 * alpha[1] + 3) / 7);
                            alpha[4] = (byte)((4 * alpha[0] + 3 * alpha[1] + 3) / 7);
                            alpha[5] = (byte)((3 * alpha[0] + 4 * alpha[1] + 3) / 7);
                            alpha[6] = (byte)((2 * alpha[0] + 5 * alpha[1] + 3) / 7);
                            alpha[7] = (byte)((1 * alpha[0] + 6 * alpha[1] + 3) / 7);
                        }
                        else
                        {
                            // Six-value mode, with the last two entries fixed at 0 and 255.
                            alpha[2] = (byte)((4 * alpha[0] + 1 * alpha[1] + 2) / 5);
                            alpha[3] = (byte)((3 * alpha[0] + 2 * alpha[1] + 2) / 5);
                            alpha[4] = (byte)((2 * alpha[0] + 3 * alpha[1] + 2) / 5);
                            alpha[5] = (byte)((1 * alpha[0] + 4 * alpha[1] + 2) / 5);
                            alpha[6] = 0;
                            alpha[7] = 0xFF;
                        }
                    }

                    // Four-colour mode applies to every alpha format, and to DXT1 when c0 > c1.
                    // Endpoints 248 and 0 give 165 and 82, and the fourth byte stays 255.
                    if (compression > BMPLoader.BMPCompression.DXT1 || c0 > c1)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            colors[2, j] = (byte)((2 * colors[0, j] + 1 * colors[1, j]) / 3);
                            colors[3, j] = (byte)((1 * colors[0, j] + 2 * colors[1, j]) / 3);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            // DXT1 three-colour mode: entry 2 is the average and entry 3 is zero
                            // in all four bytes, alpha included.
                            colors[2, j] = (byte)((colors[0, j] + colors[1, j]) / 2);
                            colors[3, j] = 0; //Transparent
                        }
                    }

                    if (storeData)
                    {
                        for (int h = 0; h < 4; h++)
                        {
                            for (int w = 0; w < 4; w++)
                            {
                                // w is the row and h the column within the block, so k numbers
                                // pixels row by row. The two-bit colour index sits at bits 2k and
                                // 2k+1 of c; for example, k 5 uses mask 3072 and shift 10.
                                int k = 4 * w + h;
                                int j = (int)((c & (3 * (uint)Math.Pow(4, k))) >> (2 * k));

                                // Blocks that cross the right or bottom edge are still fully read,
                                // but their outside pixels are dropped.
                                if (y + w >= height || x + h >= width)
                                    continue;

                                int dstPos = 4 * (width * (y + w) + x + h);

                                if (compression > BMPLoader.BMPCompression.DXT3)
                                {
                                    // 458752 is 7 shifted left 16, so this takes three bits
                                    // starting at bit 16 + 3k, just past the two endpoint bytes; k
                                    // 2 reads bits 22 to 24.
                                    byte alphaCode = (byte)((a & (458752ul * (ulong)Math.Pow(8, k))) >> 16 + 3 * k);

                                    dst[dstPos + 0] = colors[j, 0];
                                    dst[dstPos + 1] = colors[j, 1];
                                    dst[dstPos + 2] = colors[j, 2];
                                    dst[dstPos + 3] = alpha[alphaCode];
                                }
                                else if (compression > BMPLoader.BMPCompression.DXT1)
                                {
                                    // DXT2 and DXT3 hold four explicit bits per pixel at bit 4k;
                                    // multiplying by 0x11 spreads 0–15 over 0–255, so 0xA becomes
                                    // 170.
                                    byte alphaValue = (byte)(0x11 * ((a & (0xFu * (ulong)Math.Pow(16, k))) >> (4 * k)));

                                    dst[dstPos + 0] = colors[j, 0];
                                    dst[dstPos + 1] = colors[j, 1];
                                    dst[dstPos + 2] = colors[j, 2];
                                    dst[dstPos + 3] = alphaValue;
                                }
                                else
                                {
                                    dst[dstPos + 0] = colors[j, 0];
                                    dst[dstPos + 1] = colors[j, 1];
                                    dst[dstPos + 2] = colors[j, 2];
                                    dst[dstPos + 3] = colors[j, 3];
                                }
                            }
                        }
                    }
                }
            }

            // Assigned even when storeData is false, as an all-zero buffer; DDSLoader makes its
            // stored call last so the kept level is what remains.
            tex.Data = dst;
        }
    }
}
