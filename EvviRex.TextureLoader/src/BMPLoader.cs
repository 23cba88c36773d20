/*
 * Decodes BMP files, including DXT-compressed payloads, into a TextureImage. Read first re-runs
 * Validate, then reopens the file in mBMPReader and parses the header. It loads the palette for
 * 8-bit images and seeks to the pixel data. From there it either hands the stream to
 * DXTDecompressor or decodes it by bit depth in ReadBMPData. The reader, header, texture and
 * palette are instance fields shared by these steps, so one instance must not read two files at
 * once. Unsupported bit depths make Read return null.
 */
using EvviRex.TextureObject;

using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace EvviRex.TextureLoader
{
    public class BMPLoader : ITextureLoader
    {
        /// <summary>
        /// FourCC values shared with DDSLoader and DXTDecompressor; the decompressor compares them
        /// with greater-than, relying on DXT1 through DXT5 rising in numeric order.
        /// </summary>
        public enum BMPCompression
        {
            BitFields = 3,
            DXT1 = 0x31545844,
            DXT2 = 0x32545844,
            DXT3 = 0x33545844,
            DXT4 = 0x34545844,
            DXT5 = 0x35545844
        }

        /// <summary>
        /// Fields are kept in file order; the masks are filled only when the compression is
        /// BitFields.
        /// </summary>
        private struct BMPHeader
        {
            public ushort magic;

            public uint file_size_bytes;
            public uint offset_image_data;

            public int width;
            public int height;
            public ushort n_planes;
            public ushort n_bits_pixel;
            public uint compression_type;
            public uint image_data_size_bytes;
            public float hor_resolution;
            public float ver_resolution;
            public uint n_colors;
            public uint n_important_colors;

            public uint mask_r;
            public uint mask_g;
            public uint mask_b;
        };

        private BinaryReader mBMPReader;
        private BMPHeader mBMPHeader;
        private TextureImage mTex;

        /// <summary>
        /// Palette indexed as [entry, byte], four bytes per entry in file order; it is filled only
        /// for 8-bit images.
        /// </summary>
        private byte[,] mColors;

        public void CleanUp()
        {
            if (mBMPReader != null)
                mBMPReader.Close();
        }

        public EValidTexture Validate(string filename)
        {
            EValidTexture valid = EValidTexture.No;

            if (File.Exists(filename))
            {
                // The reader is kept in the field but closed below; Read opens its own afterwards.
                mBMPReader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);

                if (mBMPReader.BaseStream.Length > 4)
                {
                    // Compares the first two bytes, read little-endian, with the BMP signature.
                    if (mBMPReader.ReadUInt16() == 0x4D42)
                        valid = EValidTexture.Yes;
                }

                mBMPReader.Close();
            }

            return valid;
        }

        private void CheckMipMaps()
        {
            if (mBMPHeader.compression_type == (uint)BMPCompression.DXT1)
            {
                // DXT1 uses half a byte per pixel in its top level, so a larger data size means
                // extra levels. For example, 256×256 needs 32768 bytes, and a size of 43704 sets
                // HasMipMaps. DXT3 and DXT5 below use one byte per pixel, and other compressions
                // leave HasMipMaps untouched.
                mTex.HasMipMaps = mBMPHeader.width * mBMPHeader.height * 0.5 < mBMPHeader.image_data_size_bytes;
            }
            else if (mBMPHeader.compression_type == (uint)BMPCompression.DXT3 ||
                     mBMPHeader.compression_type == (uint)BMPCompression.DXT5)
            {
                mTex.HasMipMaps = mBMPHeader.width * mBMPHeader.height < mBMPHeader.image_data_size_bytes;
            }
        }

        public TextureImage Read(string filename)
        {
            if (Validate(filename) != EValidTexture.No)
            {
                mBMPReader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);

                mBMPHeader = ReadHeader();

                // The palette follows the header directly, so it must be read before the seek to
                // the pixel data.
                if (mBMPHeader.n_bits_pixel == 8)
                {
                    ReadBMPColors();
                }

                mBMPReader.BaseStream.Position = mBMPHeader.offset_image_data;

                mTex = new TextureImage(mBMPHeader.width, mBMPHeader.height);
                mTex.ColorDepthBit = mBMPHeader.n_bits_pixel;

                // Writes to mTex, so it has to run after the texture is created.
                CheckMipMaps();

                if (mBMPHeader.compression_type == (uint)BMPCompression.DXT1 ||
                    mBMPHeader.compression_type == (uint)BMPCompression.DXT3 ||
                    mBMPHeader.compression_type == (uint)BMPCompression.DXT5)
                {
                    mTex.SourceFormat = TextureFormatRead.DXT;
                    // The final true asks the decompressor to keep the decoded pixels.
                    DXTDecompressor.ReadDXTData(mBMPReader, mTex, (BMPCompression)mBMPHeader.compression_type, 
                                                mBMPHeader.width, mBMPHeader.height, true);
                }
                else
                {
                    mTex.SourceFormat = TextureFormatRead.BMP;
                    if (!ReadBMPData())
                        mTex = null;
                }

                mBMPReader.Close();

                if (mTex != null)
                    mTex.Path = filename;
                return mTex;
            }

            return null;
        }

        private void ReadBMPColors()
        {
            // Always 256 entries here, since only 8-bit images call this; n_colors from the header
            // is not consulted.
            int size = (int)Math.Pow(2, mBMPHeader.n_bits_pixel);
            mColors = new byte[size, 4];
            byte[] color = new byte[4];

            for (int i = 0; i < size; ++i)
            {
                color = mBMPReader.ReadBytes(4);

                for (int j = 0; j < 4; ++j)
                    mColors[i, j] = color[j];
            }
        }

        private bool ReadBMPData()
        {
            if (mBMPHeader.n_bits_pixel == 8)
            {
                for (int i = 0; i < mBMPHeader.height; ++i)
                {
                    for (int j = 0; j < mBMPHeader.width; ++j)
                    {
                        int a = mBMPReader.ReadByte();
                        // Palette bytes 2, 1 and 0 are passed as r, g and b, with byte 3 as alpha.
                        mTex.SetPixel(i, j, mColors[a, 2], mColors[a, 1], mColors[a, 0], mColors[a, 3]);
                    }

                    // Each row is padded to a multiple of four bytes: width 5 leaves 3 padding
                    // bytes, width 8 leaves none.
                    mBMPReader.ReadBytes((4 - mBMPHeader.width % 4) % 4);
                }

                if (!mTex.HasAlphaChannel())
                    mTex.ClearChannel(TextureChannel.Alpha);

                return true;
            }
            else if (mBMPHeader.n_bits_pixel == 16)
            {
                // special case: no header :(
                if (mBMPHeader.compression_type == 0)
                {
                    // Without BitFields masks the 5-5-5 layout is assumed.
                    mBMPHeader.mask_b = 0x001F;
                    mBMPHeader.mask_g = 0x03E0;
                    mBMPHeader.mask_r = 0x7C00;
                }

                // Alpha gets every bit of the 16 not claimed by a colour mask; with the default
                // masks that is only the top bit, 0x8000.
                uint mask_a = 0xFFFF & ~(mBMPHeader.mask_b | mBMPHeader.mask_g | mBMPHeader.mask_r);

                // floor(log2(mask)) - 7 is the mask's highest set bit minus 7, so a right shift by
                // it moves the field's top bit to bit 7. For example, 0x7C00 gives 7, 0x03E0 gives
                // 2 and 0x001F gives -3.
                int shift_r = (int)Math.Floor(Math.Log(mBMPHeader.mask_r) / Math.Log(2)) - 7;
                int shift_g = (int)Math.Floor(Math.Log(mBMPHeader.mask_g) / Math.Log(2)) - 7;
                int shift_b = (int)Math.Floor(Math.Log(mBMPHeader.mask_b) / Math.Log(2)) - 7;
                int shift_a = 0;

                if (mask_a > 0)
                {
                    shift_a = (int)Math.Floor(Math.Log(mask_a) / Math.Log(2)) - 7;
                }

                int c;
                int alphas = 0;

                for (int i = 0; i < mBMPHeader.height; ++i)
                {
                    for (int j = 0; j < mBMPHeader.width; ++j)
                    {
                        c = mBMPReader.ReadUInt16();

                        // Blue's shift is negative for the default masks, so its size is applied
                        // as a left shift: 0x001F with -3 moves bits 0–4 up to bits 3–7.
                        byte b = (byte)((c & mBMPHeader.mask_b) << Math.Abs(shift_b));
                        byte g = (byte)((c & mBMPHeader.mask_g) >> shift_g);
                        byte r = (byte)((c & mBMPHeader.mask_r) >> shift_r);

                        byte a = 255;

                        if (mask_a > 0)
                        {
                            a = (byte)((c & mask_a) >> shift_a);
                            // Fills the low bits so full alpha reaches 255. With mask 0x8000 the
                            // shift is 8 and a is 0 or 128; 128 then gains 127 × 128 / 128 = 127
                            // and becomes 255.
                            a += (byte)(((ushort)~mask_a >> shift_a) * a / ((ushort)mask_a >> shift_a));
                            alphas += a;
                        }

                        mTex.SetPixel(i, j, r, g, b, a);
                    }

                    // Rows of two-byte pixels are padded to four bytes: width 3 is 6 bytes plus 2.
                    mBMPReader.ReadBytes((4 - (mBMPHeader.width * 2) % 4) % 4);
                }

                // When every alpha read was zero, or there was no alpha mask, a white alpha image
                // replaces the channel so the picture is opaque.
                if (alphas == 0)
                {
                    mTex.AlphaChannel = new TextureImage(mBMPHeader.width, mBMPHeader.height, Color.White);
                }

                return true;
            }
            else if (mBMPHeader.n_bits_pixel == 24)
            {
                // Per-row padding for three-byte pixels: width 5 gives 15 bytes plus 1.
                int padding = (4 - (mBMPHeader.width * 3) % 4) % 4;
                int heigth = mBMPHeader.height;
                int width = mBMPHeader.width;

                // The whole pixel block is read in one call, each row being 3 × width + padding
                // bytes.
                byte[] data = mBMPReader.ReadBytes((3 * width + padding) * heigth);

                int size = 4 * width * heigth;
                byte[] colors = new byte[size];

                for (int i = 0; i < heigth; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        int pixelPos = (i * width + j) * 4;
                        // The offset steps over whole padded rows, so padding bytes are never
                        // copied.
                        int inputPos = i * (3 * width + Convert.ToInt32(padding)) + 3 * j;
                        // The first three bytes keep their file order, and the fourth is set to
                        // opaque.
                        colors[pixelPos + 3] = 0xFF;
                        colors[pixelPos + 2] = data[inputPos + 2];
                        colors[pixelPos + 1] = data[inputPos + 1];
                        colors[pixelPos + 0] = data[inputPos + 0];
                    }
                }
                mTex.Data = colors;
                return true;
            }
            else if (mBMPHeader.n_bits_pixel == 32)
            {
                // Four-byte pixels fill rows exactly, so no padding is skipped here.
                byte[] color = new byte[4];
                int alphas = 0;
                for (int i = 0; i < mBMPHeader.height; ++i)
                {
                    for (int j = 0; j < mBMPHeader.width; ++j)
                    {
                        color = mBMPReader.ReadBytes(4);
                        mTex.SetPixel(i, j, color[2], color[1], color[0], color[3]);
                        alphas += color[3];
                    }
                }

                if (alphas == 0)
                {
                    mTex.AlphaChannel = new TextureImage(mBMPHeader.width, mBMPHeader.height, Color.White);
                }

                return true;
            }

            // Any other bit depth makes Read discard the texture and return null.
            return false;
        }

        private BMPHeader ReadHeader()
        {
            BMPHeader head = new BMPHeader();

            head.magic = mBMPReader.ReadUInt16();
            head.file_size_bytes = mBMPReader.ReadUInt32();
            // Two reserved 16-bit fields are read and dropped.
            mBMPReader.ReadUInt16();
            mBMPReader.ReadUInt16();
            head.offset_image_data = mBMPReader.ReadUInt32();
            // The info header size is skipped; the fields from width onward assume the 40-byte
            // layout.
            mBMPReader.ReadUInt32();
            head.width = mBMPReader.ReadInt32();
            head.height = mBMPReader.ReadInt32();
            head.n_planes = mBMPReader.ReadUInt16();
            head.n_bits_pixel = mBMPReader.ReadUInt16();
            head.compression_type = mBMPReader.ReadUInt32();
            head.image_data_size_bytes = mBMPReader.ReadUInt32();
            head.hor_resolution = mBMPReader.ReadSingle();
            head.ver_resolution = mBMPReader.ReadSingle();
            head.n_colors = mBMPReader.ReadUInt32();
            head.n_important_colors = mBMPReader.ReadUInt32();

            // The three masks follow the 40-byte info header only when BitFields is set.
            if (head.compression_type == (uint)BMPCompression.BitFields)
            {
                head.mask_r = mBMPReader.ReadUInt32();
                head.mask_g = mBMPReader.ReadUInt32();
                head.mask_b = mBMPReader.ReadUInt32();
            }

            return head;
        }
    }
}
