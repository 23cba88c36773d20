/*
 * Writes a texture image to disk in one of seven formats by sending each requested format to one
 * of three writers. AllTextureWriter's constructor asks each writer which formats it handles and
 * maps every format to that writer, so Write and WriterReady are plain lookups in that map.
 * GenericWriter saves BMP, JPG, PNG and TIF through System.Drawing. DXTWriter saves a temporary
 * BMP with GenericWriter and runs the external ImageTool program on it to produce DDS or
 * DXT-compressed BMP. RgbWriter writes an uncompressed SGI RGB file byte by byte.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Texture.Object;
using EvviRex.Utils;

namespace EvviRex.Texture.Writer
{
    public class AllTextureWriter : TextureWriter
    {
        /// <summary>
        /// Maps each format to the writer that handles it. Dictionary.Add throws if two writers
        /// claim the same format, so each format can belong to only one writer.
        /// </summary>
        private readonly Dictionary<TextureFormatWrite, ITextureWriter> mExtensionDict;

        /// <summary>
        /// Formats in the order they are registered (generic, then DXT, then RGB): BMP, JPG, PNG,
        /// TIF, DDS, DXTBMP, RGB, which is the same order as the base constructor's list.
        /// </summary>
        private readonly List<TextureFormatWrite> mExtenionList;

        /// <summary>
        /// The three arrays pair by index as format, display name and file extension; DXTBMP shares
        /// the bmp extension with plain BMP.
        /// </summary>
        public AllTextureWriter() : base([TextureFormatWrite.BMP, TextureFormatWrite.JPG, TextureFormatWrite.PNG, TextureFormatWrite.TIF,
                TextureFormatWrite.DDS, TextureFormatWrite.DXTBMP, TextureFormatWrite.RGB],
            ["Bitmap", "JPEG", "Portable Network Graphics", "TIFF", "DirectDraw Surface", "DXT compressed bitmap", "SGI RGB"],
            ["bmp", "jpg", "png", "tif", "dds", "bmp", "rgb"])
        {
            mExtensionDict = new Dictionary<TextureFormatWrite, ITextureWriter>();
            mExtenionList = new List<TextureFormatWrite>();
            GenericWriter genericWriter = new GenericWriter();
            foreach (TextureFormatWrite tel in genericWriter.Extension())
            {
                mExtensionDict.Add(tel, genericWriter);
                mExtenionList.Add(tel);
            }

            DXTWriter dxtWriter = new DXTWriter();
            foreach (TextureFormatWrite tel in dxtWriter.Extension())
            {
                mExtensionDict.Add(tel, dxtWriter);
                mExtenionList.Add(tel);
            }

            RgbWriter rgbWriter = new RgbWriter();
            foreach (TextureFormatWrite tel in rgbWriter.Extension())
            {
                mExtensionDict.Add(tel, rgbWriter);
                mExtenionList.Add(tel);
            }
        }

        /// <summary>
        /// Returns true when there is a problem, the opposite sense of WriterReady. Only DDS and
        /// DXTBMP need ImageTool, so for those formats a missing tool file shows an error box and
        /// returns true; every other format returns false without any check.
        /// </summary>
        public static bool CheckSettingsMessageBox(TextureFormatWrite format)
        {
            if (format == TextureFormatWrite.DDS || format == TextureFormatWrite.DXTBMP)
            {
                if (!File.Exists(TextureSettingsWrapper.ImageToolPath))
                {
                    MessageBox.Show("ImageTool not found, please set the correct location in the options",
                        Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return true;
                }
            }

            return false;
        }

        public override void Write(ITextureImage texture, string filename, TextureFormatWrite format,
            TextureOrigin textureOrigin = TextureOrigin.Bottom)
        {
            // A format with no registered writer makes the indexer throw KeyNotFoundException; the
            // same holds for WriterReady.
            mExtensionDict[format].Write(texture, filename, format, textureOrigin);
        }

        public bool WriterReady(TextureFormatWrite format)
        {
            return mExtensionDict[format].WriterReady();
        }

        public List<TextureFormatWrite> GetExtensions()
        {
            // Returns the field itself rather than a copy, so any change a caller makes also
            // changes this writer's list.
            return mExtenionList;
        }
    }

    /// <summary>
    /// Contract for one family of formats: Extension names the formats it handles, and
    /// AllTextureWriter uses that list to route Write and WriterReady calls.
    /// </summary>
    interface ITextureWriter
    {
        void Write(ITextureImage texture, string filename, TextureFormatWrite format, TextureOrigin textureOrigin);

        bool WriterReady();

        TextureFormatWrite[] Extension();
    }


    class DXTWriter : ITextureWriter
    {
        public TextureFormatWrite[] Extension()
        {
            return new[] {TextureFormatWrite.DDS, TextureFormatWrite.DXTBMP};
        }

        /// <summary>
        /// Runs the same tool check as the start of Write, but reports the result as a bool so a
        /// caller can test before writing.
        /// </summary>
        public bool WriterReady()
        {
            if (!File.Exists(TextureSettingsWrapper.ImageToolPath))
            {
                MessageBox.Show("Please set the path to ImageTool in the options",
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            return true;
        }

        public void Write(ITextureImage tex, string filename, TextureFormatWrite format, TextureOrigin textureOrigin)
        {
            if (!File.Exists(TextureSettingsWrapper.ImageToolPath))
            {
                MessageBox.Show("Please set the path to ImageTool in the options",
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // DDS rows follow the write origin (Default: the one the settings name), as DdsLoader reads them: the
            // tool writes the picture's top row first (a top origin), so any other origin is flipped first. A
            // DXT-BMP keeps the bitmap's rows as BmpLoader reads them.
            if (textureOrigin == TextureOrigin.Default)
            {
                textureOrigin = TextureSettingsWrapper.TextureOriginWrite;
            }

            if (format == TextureFormatWrite.DDS && textureOrigin != TextureOrigin.Top)
            {
                tex = tex.VerticalFlip();
            }

            // The intermediate bitmap goes in the temp folder under a random name, and the tool
            // runs with that folder as its working directory.
            string tempBmp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            GenericWriter bmpWriter = new GenericWriter();
            // The flipped or unflipped image is saved as a BMP; for a picture without alpha,
            // GenericWriter makes it 24-bit.
            bmpWriter.Write(tex, tempBmp, TextureFormatWrite.BMP, textureOrigin);

            using (Process process = new Process())
            {
                process.StartInfo.WorkingDirectory = Path.GetDirectoryName(tempBmp);
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = false;
                process.StartInfo.FileName = TextureSettingsWrapper.ImageToolPath;
                // Arguments starts empty and grows by appending. For a DDS with alpha and mipmaps
                // turned off it ends as: -dds -dxt5 -nomip -batch -nogui -o "out.dds" "<temp>".
                if (format == TextureFormatWrite.DDS)
                {
                    process.StartInfo.Arguments += "-dds ";
                }
                else
                {
                    process.StartInfo.Arguments += "-bmp ";
                }

                // With alpha, Dds gets dxt5 and DXT-BMP gets dxt3. Without alpha, both get dxt1.
                if (tex.HasAlphaChannel())
                {
                    if (format == TextureFormatWrite.DDS)
                    {
                        process.StartInfo.Arguments += "-dxt5 ";
                    }
                    else
                    {
                        process.StartInfo.Arguments += "-dxt3 ";
                    }
                }
                else
                {
                    process.StartInfo.Arguments += "-dxt1 ";
                }

                if (!TextureSettingsWrapper.AddMipMap)
                {
                    process.StartInfo.Arguments += "-nomip ";
                }

                // The output and input paths are quoted so that a path containing spaces stays a
                // single argument.
                process.StartInfo.Arguments += String.Format("-batch -nogui -o \"{0}\" \"{1}\"", filename, tempBmp);
                process.StartInfo.CreateNoWindow = true;
                process.Start();

                // Blocks until the tool exits, so its output exists before the rename step and the
                // temp file is not deleted while the tool may still read it.
                process.WaitForExit();
            }

            // For DXT-BMP, the tool's result is looked for beside the target with a .mip extension. It
            // replaces any file already at the requested name and then takes that name.
            if (format == TextureFormatWrite.DXTBMP)
            {
                // For a target named tex.bmp, the tool's output is expected at tex.mip.
                string mip = Path.ChangeExtension(filename, ".mip");
                if (File.Exists(filename) && File.Exists(mip))
                {
                    // File.Move throws if the destination exists, so the old file is removed
                    // first. It is removed only when a .mip result is present, so a run that
                    // produced nothing leaves the old file in place.
                    File.Delete(filename);
                }

                if (File.Exists(mip))
                {
                    File.Move(mip, filename);
                }
            }

            File.Delete(tempBmp);
        }
    }

    class GenericWriter : ITextureWriter
    {
        public void Write(ITextureImage tex, string filename, TextureFormatWrite format, TextureOrigin textureOrigin)
        {
            // Only the four formats this writer registers are handled; any other format falls
            // through every branch and nothing is written.
            if (format == TextureFormatWrite.BMP)
            {
                if (tex.HasAlphaChannel())
                {
                    // An image with alpha is saved in its own pixel format.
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
                    // The new 24-bit copy is what gets written, not the source image.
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

        public bool WriterReady()
        {
            return true;
        }

        public TextureFormatWrite[] Extension()
        {
            return new[] {TextureFormatWrite.BMP, TextureFormatWrite.JPG, TextureFormatWrite.PNG, TextureFormatWrite.TIF};
        }
    }

    class RgbWriter : ITextureWriter
    {
        /// <summary>
        /// Shared by Write and its two helpers. Write opens a new one on each call, so WriteHeader
        /// and WriteData only work when called from inside Write.
        /// </summary>
        private BigEndianBinaryWriter rgbWriter;

        public TextureFormatWrite[] Extension()
        {
            return new[] {TextureFormatWrite.RGB};
        }

        public bool WriterReady()
        {
            return true;
        }

        public void Write(ITextureImage tex, string filename, TextureFormatWrite format, TextureOrigin textureOrigin)
        {
            // FileMode.Create replaces any file already at filename.
            rgbWriter = new BigEndianBinaryWriter(File.Open(filename, FileMode.Create), Encoding.ASCII);

            // The header must come first because the pixel planes follow directly after its 512
            // bytes.
            WriteHeader(tex.Width, tex.Height, tex.HasAlphaChannel());

            WriteData(tex);

            rgbWriter.Close();
        }

        private void WriteData(ITextureImage tex)
        {
            // Data always holds four bytes per pixel; the layer count only decides whether the
            // fourth byte, alpha, is written.
            int layers = tex.HasAlphaChannel() ? 4 : 3;
            // Maps each output plane to a byte offset within a pixel: planes read offsets 2, 1, 0
            // and then 3. The first three bytes are therefore written in reverse order, with alpha
            // last.
            int[] order = new int[4];
            order[0] = 2;
            order[1] = 1;
            order[2] = 0;
            order[3] = 3;

            // Planes are written whole, one after another: every byte of the first plane for all
            // rows, then all of the next plane.
            for (int l = 0; l < layers; l++)
            {
                for (int y = 0; y < tex.Height; y++)
                {
                    for (int x = 0; x < tex.Width; x++)
                    {
                        // The index is row * width * 4 + column * 4 + offset. For x=1, y=3 in a
                        // 10-wide image on the first plane, that is 3*40 + 4 + 2 = 126.
                        rgbWriter.Write(tex.Data[y * tex.Width * 4 + x * 4 + order[l]]);
                    }
                }
            }
        }

        private void WriteHeader(int width, int height, bool alpha)
        {
            // SGI header fields in order: magic number, storage 0 for uncompressed data, 1 byte
            // per channel, dimension 3, then width, height and channel count.
            rgbWriter.Write((short) 474);
            rgbWriter.Write((byte) 0);
            rgbWriter.Write((byte) 1);
            rgbWriter.Write((ushort) 3);
            // Width and height are cast to ushort, so sizes above 65535 wrap; 70000 is stored as
            // 4464.
            rgbWriter.Write((ushort) width);
            rgbWriter.Write((ushort) height);
            rgbWriter.Write((ushort) (alpha ? 4 : 3));
            // Minimum and maximum pixel values 0 and 255, followed by a zero dummy field.
            rgbWriter.Write(0);
            rgbWriter.Write(255);
            rgbWriter.Write(0);
            // 80 zero bytes leave the image name empty.
            for (int skip = 0; skip < 80; skip++)
            {
                rgbWriter.Write((byte) 0);
            }

            // A zero colormap field, then 404 zero bytes, bring the header to 512 bytes:
            // 2+1+1+2*4+4*3+80+4+404.
            rgbWriter.Write(0);
            for (int i = 0; i < 404; i++)
            {
                rgbWriter.Write((byte) 0);
            }
        }
    }
}
