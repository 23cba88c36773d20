using System.Drawing;
using System.IO;
using EvviRex.Interfaces.Interfaces;
using System;
using System.Runtime.Versioning;
using EvviRex.Texture.Object;

namespace EvviRex.Texture.Reader;

/// <summary>
///     Texture reader for JPG, PNG and TIFF files.
/// </summary>
public class GenericLoader : ITextureFormatReader
{
    #region ITextureFormatReader Members

    /// <summary>
    ///     Validates whether a file is a recognized image file type.
    /// </summary>
    /// <param name="filename">The filename.</param>
    /// <returns><code>true</code> if the file is recognized; otherwise <code>false</code>.</returns>
    public bool Validate(string filename)
    {
        // Only existence and a case-insensitive extension are checked here; content is checked
        // when decoding.
        return File.Exists(filename) &&
               (String.Equals(Path.GetExtension(filename), ".jpg", StringComparison.OrdinalIgnoreCase) ||
                String.Equals(Path.GetExtension(filename), ".png", StringComparison.OrdinalIgnoreCase) ||
                String.Equals(Path.GetExtension(filename), ".tif", StringComparison.OrdinalIgnoreCase) ||
                String.Equals(Path.GetExtension(filename), ".tiff", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    ///     Reads a image file into an ITextureImage instance.
    /// </summary>
    /// <param name="filename">The filename of the texture to read.</param>
    /// <returns>The texture image. If the file is not recognized a <code>null</code> is returned.</returns>
    public ITextureImage Read(string filename)
    {
        if (Validate(filename))
        {
            Image image;
            try
            {
                // Decoding from an in-memory copy keeps the file itself from being held open; GDI+
                // needs the stream alive for as long as the image is used.
                image = Image.FromStream(new MemoryStream(File.ReadAllBytes(filename)));
            }
            catch
            {
                // Unreadable or corrupt content returns null, just like an unrecognized file.
                return null;
            }

            ITextureImage tex = TextureImage.FromBitmap(image as Bitmap);
            // Must run before Dispose below. Bits per pixel come from the pixel format, e.g. 32bpp
            // ARGB gives 32 and 24bpp RGB gives 24.
            tex.ColorDepthBit = (ushort)System.Drawing.Image.GetPixelFormatSize(image.PixelFormat);
            image.Dispose();

            // Validate already matched one of these extensions, so exactly one branch applies.
            if (String.Equals(Path.GetExtension(filename), ".jpg", StringComparison.OrdinalIgnoreCase))
            {
                tex.SourceFormat = TextureFormatRead.JPG;
            }
            else if (String.Equals(Path.GetExtension(filename), ".png", StringComparison.OrdinalIgnoreCase))
            {
                tex.SourceFormat = TextureFormatRead.PNG;
            }
            else if (String.Equals(Path.GetExtension(filename), ".tif", StringComparison.OrdinalIgnoreCase) ||
                     String.Equals(Path.GetExtension(filename), ".tiff", StringComparison.OrdinalIgnoreCase))
            {
                tex.SourceFormat = TextureFormatRead.TIF;
            }

            tex.Path = filename;

            return tex;
        }

        return null;
    }

    /// <summary>
    ///     Cleanup method. Currently does nothing.
    /// </summary>
    public void CleanUp()
    {
        // nothing to do here
    }

    #endregion
}
