using System;
using System.Drawing;
using System.IO;
using Pfim;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Texture.Object;

namespace EvviRex.Texture.Reader;

/// <summary>
///     Texture reader for DDS and TGA files.
/// </summary>
public class PfimLoader : ITextureFormatReader
{
    #region ITextureFormatReader Members

    /// <summary>
    ///     Cleanup method. Currently does nothing.
    /// </summary>
    public void CleanUp()
    {
    }

    /// <summary>
    ///     Read the given DDS or TGA file.
    /// </summary>
    /// <param name="filename">
    ///     The path and name of the file to read.
    /// </param>
    /// <returns>
    ///     The loaded texture image.
    /// </returns>
    public ITextureImage Read(string filename)
    {
        bool isDDS = String.Equals(Path.GetExtension(filename), ".dds", StringComparison.OrdinalIgnoreCase);

        IImage image;
        ITextureImage tex;
        try
        {
            image = Pfim.Pfim.FromFile(filename);
            image.ApplyColorMap();
        }
        catch
        {
            return null;
        }

        tex = new TextureImage(image.Width, image.Height, Color.White);

        switch (image.BitsPerPixel)
        {
            case 8:
            case 24:
            case 32:
                break;
            default:
                throw new InvalidDataException($"Unexpected bits per pixel: {image.BitsPerPixel}");
        }

        tex.ColorDepthBit = image.BitsPerPixel;

        for (int i = 0; i < image.Width * image.Height; ++i)
        {
            Buffer.BlockCopy(image.Data, (i / image.Width) * image.Stride + (i % image.Width) * tex.ColorDepthBit / 8, tex.Data, i * 4, tex.ColorDepthBit / 8);
        }

        if (image.BitsPerPixel == 8)
        {
            tex.RedChannel = tex.BlueChannel;
            tex.GreenChannel = tex.BlueChannel;
        }

        if (!isDDS || TextureSettingsWrapper.TextureOriginRead == TextureOrigin.Top)
        {
            tex = tex.VerticalFlip();
        }

        tex.SourceFormat = isDDS ? TextureFormatRead.DDS : TextureFormatRead.TGA;
        tex.Path = filename;
        return tex;
    }

    /// <summary>
    ///     Validate a given filename as a supported file.
    /// </summary>
    /// <param name="filename">
    ///     The path and name of the file to validate.
    /// </param>
    /// <returns>
    ///     <code>true</code> if the file is a valid DDS or TGA file; <code>false</code> otherwise.
    /// </returns>
    public bool Validate(string filename)
    {
        return File.Exists(filename) &&
               (String.Equals(Path.GetExtension(filename), ".dds", StringComparison.OrdinalIgnoreCase) ||
                String.Equals(Path.GetExtension(filename), ".tga", StringComparison.OrdinalIgnoreCase));
    }

    #endregion
}
