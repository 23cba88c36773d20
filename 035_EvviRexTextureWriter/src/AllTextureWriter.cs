using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using BCnEncoder.Shared;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Texture.Object;
using EvviRex.Utils;

namespace EvviRex.Texture.Writer
{
    /// <summary>
    /// Maps each writable format to the writer that handles it and keeps the formats in
    /// registration order for the caller.
    /// </summary>
    public class AllTextureWriter : TextureWriter
    {
        private readonly Dictionary<TextureFormatWrite, TextureWriter> mExtensionDict;

        private readonly List<TextureFormatWrite> mExtenionList;

        public AllTextureWriter() : this(new GenericWriter(), new DXTWriter(), new RgbWriter())
        {
        }

        private AllTextureWriter(params TextureWriter[] writers)
            : base(writers.SelectMany(w => w.SupportedFormats).ToArray(), writers.SelectMany(w => w.Descriptions).ToArray(),
                writers.SelectMany(w => w.Extensions).ToArray())
        {
            mExtensionDict = new Dictionary<TextureFormatWrite, TextureWriter>();
            mExtenionList = new List<TextureFormatWrite>();
            // Dictionary.Add throws if two writers list the same format, so each format must
            // belong to exactly one writer.
            foreach (TextureWriter writer in writers)
            {
                foreach (TextureFormatWrite tel in writer.SupportedFormats)
                {
                    mExtensionDict.Add(tel, writer);
                    mExtenionList.Add(tel);
                }
            }
        }

        public override void Write(ITextureImage texture, string filename, TextureFormatWrite format,
            TextureOrigin textureOrigin = TextureOrigin.Bottom)
        {
            mExtensionDict[format].Write(texture, filename, format, textureOrigin);
        }

        public List<TextureFormatWrite> GetExtensions()
        {
            // Returns the internal list itself, so a caller that changes it changes this writer's
            // list too.
            return mExtenionList;
        }
    }

    /// <summary>
    /// DDS and FS DXT-BMP files, block-compressed by BCnEncoder.Net (DXT1/DXT3/DXT5) when the settings ask for
    /// compression, else 32 bit BGRA; with mip maps when the settings ask for them.
    /// </summary>
    class DXTWriter : TextureWriter
    {
        public DXTWriter() : base([TextureFormatWrite.DDS, TextureFormatWrite.DXTBMP],
            ["DirectDraw Surface", "DXT compressed bitmap"], ["dds", "bmp"])
        {
        }

        public override void Write(ITextureImage tex, string filename, TextureFormatWrite format,
            TextureOrigin textureOrigin = TextureOrigin.Bottom)
        {
            // DDS rows follow the write origin (Default: the one the settings name), as DdsLoader reads them; a
            // DXT-BMP keeps the bitmap's rows as BmpLoader reads them.
            if (textureOrigin == TextureOrigin.Default)
            {
                textureOrigin = TextureSettingsWrapper.TextureOriginWrite;
            }

            if (format == TextureFormatWrite.DDS && textureOrigin == TextureOrigin.Top)
            {
                tex = tex.VerticalFlip();
            }

            // With alpha, Dds gets dxt5 and DXT-BMP gets dxt3. Without alpha, both get dxt1, and so does a black
            // and white alpha when the settings ask for it.
            CompressionFormat compression = CompressionFormat.Bgra;
            TextureCompressionType fourCc = TextureCompressionType.None;
            if (TextureSettingsWrapper.CompressTexture)
            {
                AlphaType alpha = tex.GetAlphaChannelType();
                if (alpha == AlphaType.White && !TextureSettingsWrapper.IncludeWhiteAlpha)
                {
                    compression = CompressionFormat.Bc1;
                    fourCc = TextureCompressionType.DXT1;
                }
                else if (alpha == AlphaType.BlackWhite && TextureSettingsWrapper.BlackWhiteAlphaAsDxt1)
                {
                    compression = CompressionFormat.Bc1WithAlpha;
                    fourCc = TextureCompressionType.DXT1;
                }
                else if (format == TextureFormatWrite.DDS)
                {
                    compression = CompressionFormat.Bc3;
                    fourCc = TextureCompressionType.DXT5_COLOR;
                }
                else
                {
                    compression = CompressionFormat.Bc2;
                    fourCc = TextureCompressionType.DXT3;
                }
            }

            var encoder = new BCnEncoder.Encoder.BcEncoder(compression);
            encoder.OutputOptions.GenerateMipMaps = TextureSettingsWrapper.AddMipMap;
            encoder.OutputOptions.MaxMipMapLevel = new TextureSize(tex.Width, tex.Height).MaximumNumberOfMips;
            encoder.OutputOptions.Quality = BCnEncoder.Encoder.CompressionQuality.Balanced;
            byte[][] mips = encoder.EncodeToRawBytes(tex.Data, tex.Width, tex.Height, BCnEncoder.Encoder.PixelFormat.Bgra32);

            using BinaryWriter writer = new(File.Open(filename, FileMode.Create), Encoding.ASCII);
            if (format == TextureFormatWrite.DDS)
            {
                WriteDdsHeader(writer, tex.Width, tex.Height, mips, fourCc);
            }
            else
            {
                WriteBmpHeader(writer, tex.Width, tex.Height, mips, fourCc);
            }

            foreach (byte[] mip in mips)
            {
                writer.Write(mip);
            }
        }

        /// <summary>
        /// The 128 byte DDS header: compressed data names its FourCC, uncompressed data is 32 bit A8R8G8B8.
        /// </summary>
        private static void WriteDdsHeader(BinaryWriter writer, int width, int height, byte[][] mips, TextureCompressionType fourCc)
        {
            bool compressed = fourCc != TextureCompressionType.None;
            writer.Write(0x20534444);
            writer.Write(124);
            writer.Write(0x1007 | (mips.Length > 1 ? 0x20000 : 0) | (compressed ? 0x80000 : 0x8));
            writer.Write(height);
            writer.Write(width);
            writer.Write(compressed ? mips[0].Length : width * 4);
            writer.Write(0);
            writer.Write(mips.Length);
            writer.Write(new byte[44]);
            writer.Write(32);
            writer.Write(compressed ? 0x4 : 0x41);
            writer.Write((int)fourCc);
            writer.Write(compressed ? 0 : 32);
            writer.Write(compressed ? 0 : 0x00FF0000);
            writer.Write(compressed ? 0 : 0x0000FF00);
            writer.Write(compressed ? 0 : 0x000000FF);
            writer.Write(compressed ? 0 : unchecked((int)0xFF000000));
            writer.Write(0x1000 | (mips.Length > 1 ? 0x400008 : 0));
            writer.Write(new byte[16]);
        }

        /// <summary>
        /// The 54 byte bitmap header of an FS DXT-BMP: the FourCC stands as the compression, the size of all mips
        /// as the image size.
        /// </summary>
        private static void WriteBmpHeader(BinaryWriter writer, int width, int height, byte[][] mips, TextureCompressionType fourCc)
        {
            int size = mips.Sum(m => m.Length);
            writer.Write((ushort)19778);
            writer.Write(54 + size);
            writer.Write(0);
            writer.Write(54);
            writer.Write(40);
            writer.Write(width);
            writer.Write(height);
            writer.Write((ushort)1);
            writer.Write((ushort)32);
            writer.Write((int)fourCc);
            writer.Write(size);
            writer.Write(new byte[16]);
        }
    }

    class GenericWriter : TextureWriter
    {
        public GenericWriter() : base([TextureFormatWrite.BMP, TextureFormatWrite.JPG, TextureFormatWrite.PNG, TextureFormatWrite.TIF],
            ["Bitmap", "JPEG", "Portable Network Graphics", "TIFF"], ["bmp", "jpg", "png", "tif"])
        {
        }

        public override void Write(ITextureImage tex, string filename, TextureFormatWrite format,
            TextureOrigin textureOrigin = TextureOrigin.Bottom)
        {
            if (format == TextureFormatWrite.BMP)
            {
                if (tex.HasAlphaChannel())
                {
                    tex.Image.Save(filename, ImageFormat.Bmp);
                }
                else
                {
                    //Bitmaps with alpha transparency crash the game and must be 32bpp
                    //If a image doesnt have a alpha then save it as a 24bpp with no alpha
                    //We fool .NET by drawing the bitmap on top of a white background
                    Image temp = tex.Image;
                    Bitmap image = new Bitmap(temp.Width, temp.Height, PixelFormat.Format24bppRgb);
                    Graphics gr = Graphics.FromImage(image);

                    gr.DrawRectangle(new Pen(new SolidBrush(Color.White)), 0, 0, temp.Width,
                        temp.Height);
                    gr.DrawImage(temp, 0, 0);
                    image.Save(filename, ImageFormat.Bmp);
                }
            }
            else if (format == TextureFormatWrite.JPG)
            {
                tex.Image.Save(filename, ImageFormat.Jpeg);
            }
            else if (format == TextureFormatWrite.PNG)
            {
                tex.Image.Save(filename, ImageFormat.Png);
            }
            else if (format == TextureFormatWrite.TIF)
            {
                tex.Image.Save(filename, ImageFormat.Tiff);
            }
        }
    }

    class RgbWriter : TextureWriter
    {
        private BigEndianBinaryWriter rgbWriter;

        public RgbWriter() : base([TextureFormatWrite.RGB], ["SGI RGB"], ["rgb"])
        {
        }

        public override void Write(ITextureImage tex, string filename, TextureFormatWrite format,
            TextureOrigin textureOrigin = TextureOrigin.Bottom)
        {
            // FileMode.Create truncates an existing file. All values are written big-endian.
            rgbWriter = new BigEndianBinaryWriter(File.Open(filename, FileMode.Create), Encoding.ASCII);

            // The header's channel count and the number of planes in WriteData both come from
            // HasAlphaChannel, so they always agree.
            WriteHeader(tex.Width, tex.Height, tex.HasAlphaChannel());

            WriteData(tex);

            rgbWriter.Close();
        }

        private void WriteData(ITextureImage tex)
        {
            // The data is planar: every pixel of one channel, row by row, then the next channel.
            // Three planes without alpha, four with it.
            int layers = tex.HasAlphaChannel() ? 4 : 3;
            int[] order = new int[4];
            order[0] = 2;
            order[1] = 1;
            order[2] = 0;
            order[3] = 3;

            for (int l = 0; l < layers; l++)
            {
                for (int y = 0; y < tex.Height; y++)
                {
                    for (int x = 0; x < tex.Width; x++)
                    {
                        // Data holds 4 bytes per pixel, and the planes take byte 2, then 1, then
                        // 0, then 3 of each pixel. Example: with width 8, the pixel at x=1, y=0
                        // starts at offset 4, so the first plane reads Data[6].
                        rgbWriter.Write(tex.Data[y * tex.Width * 4 + x * 4 + order[l]]);
                    }
                }
            }
        }

        /// <summary>
        /// The header is exactly 512 bytes: 2+1+1+2+2+2+2, then three 4-byte ints, 80 zero bytes,
        /// one 4-byte int and 404 zero bytes. Pixel data starts right after it.
        /// </summary>
        private void WriteHeader(int width, int height, bool alpha)
        {
            rgbWriter.Write((short) 474);
            rgbWriter.Write((byte) 0);
            rgbWriter.Write((byte) 1);
            rgbWriter.Write((ushort) 3);
            // Width and height are stored as 16 bits, so sizes must stay within 0 to 65535.
            rgbWriter.Write((ushort) width);
            rgbWriter.Write((ushort) height);
            rgbWriter.Write((ushort) (alpha ? 4 : 3));
            // Write(int) emits 4 bytes each, unlike the casts above.
            rgbWriter.Write(0);
            rgbWriter.Write(255);
            rgbWriter.Write(0);
            for (int skip = 0; skip < 80; skip++)
            {
                rgbWriter.Write((byte) 0);
            }

            rgbWriter.Write(0);
            for (int i = 0; i < 404; i++)
            {
                rgbWriter.Write((byte) 0);
            }
        }
    }
}
