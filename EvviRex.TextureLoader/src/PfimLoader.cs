/*
 * Loads DDS and TGA files through the Pfim library, repacking its rows into a TextureImage of four
 * bytes per pixel that starts white. Only 8, 24 and 32 bits per pixel are accepted. Anything else
 * throws, which AllTextureLoader turns into a fall-through to the next loader.
 */
using EvviRex.TextureObject;
using Pfim;
using System;
using System.Drawing;
using System.IO;

namespace EvviRex.TextureLoader
{
    public class PfimLoader : ITextureLoader
    {

        public TextureImage Read(string filename)
        {
            var isDDS = Path.GetExtension(filename).ToLower() == ".dds";

            IImage textureImage = Pfim.Pfim.FromFile(filename);
            textureImage.ApplyColorMap();

            TextureImage tex = new TextureImage(textureImage.Width, textureImage.Height, Color.White);

            if (textureImage.BitsPerPixel == 32 || textureImage.BitsPerPixel == 24 || textureImage.BitsPerPixel == 8)
                tex.ColorDepthBit = textureImage.BitsPerPixel;
            else
                throw new Exception($"Unexpected bits per pixel: {textureImage.BitsPerPixel}");

            // Each source pixel sits at row × Stride + column × bytes per pixel and is copied into
            // slot i × 4. With width 10, stride 32 and 24 bits, pixel 13 comes from offset 32 + 9
            // = 41 and goes to 52. Bytes past the copied count keep the texture's initial white.
            for (int i = 0; i < textureImage.Width * textureImage.Height; i++)
                Buffer.BlockCopy(textureImage.Data, (i / textureImage.Width) * textureImage.Stride + (i % textureImage.Width) * tex.ColorDepthBit / 8, tex.Data, i * 4, tex.ColorDepthBit / 8);

            if (textureImage.BitsPerPixel == 8)
            {
                // The single byte of an 8-bit pixel lands in each pixel's first byte, read here as
                // the blue channel and copied into red and green.
                tex.RedChannel = tex.BlueChannel;
                tex.GreenChannel = tex.BlueChannel;
            }

            var wrapper = new TextureSettingsWrapper();

            // Only .dds files are flipped, and only when the FlipDDS setting is on; Path and
            // SourceFormat are left unset here.
            if (isDDS && wrapper.FlipDDS)
                tex = tex.VerticalFlip();

            return tex;
        }

        public void CleanUp()
        {
        }

        public EValidTexture Validate(string filename)
        {
            if (File.Exists(filename))
            {
                if (Path.GetExtension(filename).ToLower() == ".dds" ||
                    Path.GetExtension(filename).ToLower() == ".tga")
                {
                    return EValidTexture.Yes;
                }
            }

            return EValidTexture.No;
        }
    }
}
