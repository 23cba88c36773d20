/*
 * Reads DDS files into a TextureImage, handling uncompressed data and DXT1, DXT3 and DXT5 blocks.
 * Validate parses the 128-byte header and accepts only those pixel formats. Read re-validates,
 * reopens the file and parses the header again. It then consumes images and mip levels in stream
 * order until it reaches the requested image, keeping only that image's top level. Reader, header
 * and texture live in fields shared across these calls, and CleanUp releases them. ReadCubeMap
 * reuses the same path six times, reopening the file for each face.
 */
using EvviRex.TextureObject;

using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvviRex.TextureLoader
{
    public class DDSLoader : ITextureLoader
    {
        /// <summary>
        /// Capability flags are read to advance the stream but do not affect decoding.
        /// </summary>
        private struct DDSCaps
        {
            public int caps1;
            public int caps2;
        }

        private struct DDSHeader
        {
            public uint magic;
            public int size;
            public int flags;
            public int height;
            public int width;
            public int pitch_or_linear_size;
            public int depth;
            public int mipmap_count;
            public DDSPixelFormat pixel_format;
            public DDSCaps caps;
        }

        private struct DDSPixelFormat
        {
            public int size;
            public int flags;
            public BMPLoader.BMPCompression four_cc;
            public int rgb_bit_count;
            public int r_bitmask;
            public int g_bitmask;
            public int b_bitmask;
            public int a_bitmask;
        }

        private BinaryReader mDDSReader;
        private TextureImage mTex;
        private DDSHeader mDDSHeader;

        public void CleanUp()
        {
            if (mDDSReader != null)
                mDDSReader.Close();

            mDDSReader = null;
            mTex = null;
        }



        public EValidTexture Validate(string filename)
        {
            EValidTexture valid = EValidTexture.No;

            if (File.Exists(filename))
            {
                mDDSReader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);

                // The header occupies 128 bytes, so a shorter file is rejected without parsing.
                if (mDDSReader.BaseStream.Length > 128)
                {
                    DDSHeader head = ReadHeader();

                    if (head.magic == 0x20534444)
                    {
                        // A zero FourCC marks uncompressed data. DXT2 and DXT4 are rejected, which
                        // lets AllTextureLoader fall through to the next loader.
                        if (head.pixel_format.four_cc == 0 ||
                            head.pixel_format.four_cc == BMPLoader.BMPCompression.DXT1 ||
                            head.pixel_format.four_cc == BMPLoader.BMPCompression.DXT3 ||
                            head.pixel_format.four_cc == BMPLoader.BMPCompression.DXT5)
                        {
                            valid = EValidTexture.Yes;
                        }
                    }
                }

                mDDSReader.Close();
            }

            return valid;
        }

        public List<TextureImage> ReadCubeMap(string filename)
        {
            try
            {
                // Faces are requested as 1 to 6; an exception in any of the six reads yields null
                // rather than a partial list.
                return new List<TextureImage>() { Read(filename, 1), Read(filename, 2), Read(filename, 3), Read(filename, 4), Read(filename, 5), Read(filename, 6) };
            }
            catch
            {
                return null;
            }
        }

        public TextureImage Read(string filename)
        {
            return Read(filename, 1);
        }

        /// <summary>
        /// numImage is 1-based: Read(filename, 3) skips the first two images and returns the third.
        /// </summary>
        private TextureImage Read(string filename, int numImage)
        {
            if (Validate(filename) != EValidTexture.No)
            {
                mDDSReader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);

                // After this call the stream sits at byte 128, where the pixel data starts.
                mDDSHeader = ReadHeader();

                mTex = new TextureImage(mDDSHeader.width, mDDSHeader.height);
                mTex.HasMipMaps = mDDSHeader.mipmap_count > 1;

                for (int i = 0; i < numImage; i++)
                {
                    // Only the last requested image is stored, and only its top level; earlier
                    // images are skipped by reading every mip level they hold. With mipmap_count 9
                    // and numImage 3, images 1 and 2 consume 9 levels each and image 3 reads one.
                    bool storeData = i == numImage - 1;
                    int levels = storeData ? 1 : System.Math.Max(1, mDDSHeader.mipmap_count);

                    for (int level = 0; level < levels; level++)
                    {
                        // Each level halves the size, clamped to 1: width 256 at level 9 gives 1.
                        int levelWidth = System.Math.Max(1, mDDSHeader.width >> level);
                        int levelHeight = System.Math.Max(1, mDDSHeader.height >> level);

                        if (mDDSHeader.pixel_format.four_cc != 0)
                        {
                            DXTDecompressor.ReadDXTData(mDDSReader, mTex, mDDSHeader.pixel_format.four_cc,
                                                        levelWidth, levelHeight, storeData);

                            // DXT data always reports 16 bits of colour depth, while uncompressed
                            // data reports the header's bit count.
                            mTex.ColorDepthBit = 16;
                        }
                        else
                        {
                            ReadUncompressedPixelData(levelWidth, levelHeight, storeData);
                            mTex.ColorDepthBit = mDDSHeader.pixel_format.rgb_bit_count;
                        }
                    }
                }

                mDDSReader.Close();

                TextureSettingsWrapper wrapper = new TextureSettingsWrapper();

                // The flip happens after the reader is closed and before format and path are set.
                if (wrapper.FlipDDS)
                    mTex = mTex.VerticalFlip();

                mTex.SourceFormat = TextureFormatRead.DDS;
                mTex.Path = filename;

                return mTex;
            }

            return null;
        }

        private void ReadUncompressedPixelData(int width, int height, bool storeData)
        {
            // Any bit count other than 24 is read as four bytes per pixel.
            int bpp = 4;

            if (mDDSHeader.pixel_format.rgb_bit_count == 24)
                bpp = 3;

            var colors = new byte[4 * width * height];
            // Bytes are read even when not stored, which is how skipped levels advance the stream.
            var inputData = mDDSReader.ReadBytes(bpp * width * height);

            if (storeData)
            {
                if (bpp == 4)
                {
                    // Four-byte data is used exactly as read, with no reordering.
                    mTex.Data = inputData;
                    return;
                }

                for (int i = 0; i < height; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        int pixelPos = (i * width + j) * 4;
                        int inputPos = (i * width + j) * 3;
                        colors[pixelPos + 0] = inputData[inputPos + 0];
                        colors[pixelPos + 1] = inputData[inputPos + 1];
                        colors[pixelPos + 2] = inputData[inputPos + 2];
                        // Three-byte pixels are widened to four with an opaque fourth byte,
                        // keeping the byte order.
                        colors[pixelPos + 3] = 0xFF;
                    }
                }

                mTex.Data = colors;
            }
        }

        private DDSHeader ReadHeader()
        {
            DDSHeader head = new DDSHeader();

            head.magic = mDDSReader.ReadUInt32();
            head.size = mDDSReader.ReadInt32();
            head.flags = mDDSReader.ReadInt32();
            head.height = mDDSReader.ReadInt32();
            head.width = mDDSReader.ReadInt32();
            head.pitch_or_linear_size = mDDSReader.ReadInt32();
            head.depth = mDDSReader.ReadInt32();
            head.mipmap_count = mDDSReader.ReadInt32();

            // 4 magic + 28 field bytes + 44 reserved + 32 pixel format + 16 caps + 4 reserved make
            // up the 128-byte header.
            mDDSReader.ReadBytes(44); // reserved1

            head.pixel_format = ReadPixelFormat();
            head.caps = ReadCaps();

            mDDSReader.ReadBytes(4); // reserved2

            return head;
        }

        private DDSPixelFormat ReadPixelFormat()
        {
            var pf = new DDSPixelFormat();

            pf.size = mDDSReader.ReadInt32();
            pf.flags = mDDSReader.ReadInt32();
            // Cast to the BMPLoader enum so the same FourCC constants serve both formats.
            pf.four_cc = (BMPLoader.BMPCompression)mDDSReader.ReadUInt32();
            pf.rgb_bit_count = mDDSReader.ReadInt32();
            pf.r_bitmask = mDDSReader.ReadInt32();
            pf.g_bitmask = mDDSReader.ReadInt32();
            pf.b_bitmask = mDDSReader.ReadInt32();
            pf.a_bitmask = mDDSReader.ReadInt32();

            return pf;
        }

        private DDSCaps ReadCaps()
        {
            DDSCaps caps = new DDSCaps();
            caps.caps1 = mDDSReader.ReadInt32();
            caps.caps2 = mDDSReader.ReadInt32();
            // Skips 8 more bytes so the caps block totals 16.
            mDDSReader.ReadBytes(8); // reserved1, reserved2

            return caps;
        }
    }
}
