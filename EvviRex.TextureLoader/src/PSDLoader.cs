/*
 * Reads Photoshop PSD files into a TextureImage. Read expects Validate to have passed already, as
 * AllTextureLoader arranges. It parses the 26-byte header into fields, skips three length-prefixed
 * sections, then decodes the planar image data either raw or run-length encoded. The result is
 * flipped vertically. The reader, texture and header values are fields shared by these steps. Only
 * the first four channels are mapped, to red, green, blue and alpha.
 */
using EvviRex.TextureObject;
using EvviRex.Utils;

using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.TextureLoader
{
    public class PSDLoader : ITextureLoader
    {
        private TextureImage mTex;
        private BigEndianBinaryReader psdRead;

        private int width;
        private int height;
        private int numberOfChannels;
        private int colorDepth;

        public void CleanUp()
        {
            mTex = null;
            psdRead = null;
        }

        public EValidTexture Validate(string filename)
        {
            if (File.Exists(filename))
            {
                BinaryReader reader = new BigEndianBinaryReader(filename);

                string signature = new string(reader.ReadChars(4));
                int version = reader.ReadInt16();

                reader.Close();

                // Both the signature and version 1 must match for the file to be accepted.
                if (signature == "8BPS" && version == 1)
                {
                    return EValidTexture.Yes;
                }
            }

            return EValidTexture.No;
        }

        public TextureImage Read(string filename)
        {
            // No Validate call here, so callers must have checked the file first.
            psdRead = new BigEndianBinaryReader(filename);

            ReaderHeader();

            // reading data before we need (color mode, resources, layer and mask)
            for (int i = 0; i < 3; i++)
            {
                // Each of the three sections starts with a 32-bit length; zero means an empty
                // section and nothing is skipped.
                int length = psdRead.ReadInt32();

                if (length > 0)
                    psdRead.ReadBytes(length);
            }

            ReadImageDataSection();

            psdRead.Close();

            // Depth times channel count, e.g. 8 bits with 4 channels gives 32.
            mTex.ColorDepthBit = colorDepth * numberOfChannels;
            mTex.SourceFormat = TextureFormatRead.PSD;
            mTex.Path = filename;

            return mTex;
        }

        private void ReaderHeader()
        {
            string signature = new string(psdRead.ReadChars(4));
            int version = psdRead.ReadInt16();
            // The six reserved bytes are read and dropped.
            int reserved = psdRead.ReadBytes(6).Length;
            numberOfChannels = psdRead.ReadInt16();
            height = psdRead.ReadInt32();
            width = psdRead.ReadInt32();
            colorDepth = psdRead.ReadInt16();
            // The colour mode is read only to advance the stream.
            int colorMode = psdRead.ReadInt16();

            /* skipping color mode */
        }

        private void ReadImageDataSection()
        {
            int compressionType = psdRead.ReadInt16();

            mTex = new TextureImage(width, height);

            // Compression values other than 0 and 1 leave the blank texture as created.
            if (compressionType == 0)
            {
                ReadUncompressedData();
            }
            else if (compressionType == 1)
            {
                ReadRLECompressedData();
            }

            // Rows are flipped after decoding, for raw and RLE data alike.
            mTex = mTex.VerticalFlip();
        }

        private void ReadUncompressedData()
        {
            // Data is planar: each channel's full plane comes before the next. Indexes 0, 1 and 2
            // go to red, green and blue and index 3 to alpha, with one byte read per sample.
            for (int i = 0; i < Math.Min(numberOfChannels, 4); i++)
            {
                var channel = TextureChannel.Alpha;

                if (i == 0)
                    channel = TextureChannel.Red;
                if (i == 1)
                    channel = TextureChannel.Green;
                if (i == 2)
                    channel = TextureChannel.Blue;

                for (int h = 0; h < height; h++)
                    for (int w = 0; w < width; w++)
                        mTex.SetPixelComponent(h, w, psdRead.ReadByte(), channel);
            }

            // alpha is not saved, setting to opaque
            if (numberOfChannels < 4)
                mTex.SetChannel(TextureChannel.Alpha, 0xFF);
        }

        private void ReadRLECompressedData()
        {
            var lengths = new List<int>();

            // Read byte counts
            for (int i = 0; i < numberOfChannels; i++)
            {
                // The table holds one 16-bit count per scan line of every channel, channels past
                // the fourth included, and must be read in full to reach the data.
                for (int j = 0; j < height; j++)
                {
                    lengths.Add(psdRead.ReadInt16());
                }
            }

            // Read channels data
            int l = 0; // number of scan lines read

            for (int i = 0; i < Math.Min(numberOfChannels, 4); i++)
            {
                var channel = TextureChannel.Alpha;

                if (i == 0)
                    channel = TextureChannel.Red;
                if (i == 1)
                    channel = TextureChannel.Green;
                if (i == 2)
                    channel = TextureChannel.Blue;

                for (int h = 0; h < height; h++)
                {
                    // l runs across channels, so channel 1, row 0 uses table entry height.
                    byte[] encodedData = psdRead.ReadBytes(lengths[l]);

                    int j = 0; // number of bytes read in the scan line
                    int k = 0; // number of bytes written

                    while (j < encodedData.Length)
                    {
                        // The PackBits header is read as 0–255. Below 128 it copies header + 1
                        // literal bytes, above 128 it repeats the next byte 257 - header times,
                        // and 128 is a no-op. For example, 0x02 copies the next three bytes, and
                        // 0xFD 0x7F writes 0x7F four times.
                        int repeate = encodedData[j];
                        j++;

                        if (repeate == 128)
                            continue;

                        if (repeate < 128)
                        {
                            int l1 = 1 + repeate;

                            for (int m = 0; m < l1; m++)
                            {
                                mTex.SetPixelComponent(h, k, encodedData[j], channel);
                                j++;
                                k++;
                            }
                        }
                        else
                        {
                            int l1 = 257 - repeate;
                            byte b = encodedData[j];
                            j++;

                            for (int m = 0; m < l1; m++)
                            {
                                mTex.SetPixelComponent(h, k, b, channel);
                                k++;
                            }
                        }
                    }

                    // Advances once per scan line overall, keeping the table index in step with
                    // the data.
                    l++;
                }
            }


            // alpha is not saved, setting to opaque
            if (numberOfChannels < 4)
                mTex.SetChannel(TextureChannel.Alpha, 0xFF);
        }
    }
}
