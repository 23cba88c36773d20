/*
 * Repacks a normal map's channels into a second layout and back. Forward, red moves to alpha,
 * green is inverted, red becomes black and blue white. Backward, alpha returns to red, green is
 * inverted again, and blue and alpha become solid white.
 */
using System.Drawing;
using EvviRex.Utils;

namespace EvviRex.TextureObject
{
    public static class NormalMapCreator
    {
        public static TextureImage ConvertTextureImage(TextureImage nmap)
        {
            var ret = new TextureImage(nmap.Size.Width, nmap.Size.Height);

            ret.AlphaChannel = nmap.RedChannel;
            ret.RedChannel = new TextureImage(nmap.Size.Width, nmap.Size.Height, Color.Black);
            ret.GreenChannel = nmap.GreenChannel;
            // Inversion runs after green is assigned, because assigning green afterwards would
            // replace the inverted data.
            ret.InvertChannel(TextureChannel.G);
            ret.BlueChannel = new TextureImage(nmap.Size.Width, nmap.Size.Height, Color.White);

            return ret;
        }

        public static TextureImage ConvertTextureImageBack(TextureImage fsnmap)
        {
            var ret = new TextureImage(fsnmap.Size.Width, fsnmap.Size.Height);

            ret.RedChannel = fsnmap.AlphaChannel;
            ret.GreenChannel = fsnmap.GreenChannel;
            ret.InvertChannel(TextureChannel.G);
            ret.BlueChannel = new TextureImage(fsnmap.Size.Width, fsnmap.Size.Height, Color.White);
            ret.AlphaChannel = new TextureImage(fsnmap.Size.Width, fsnmap.Size.Height, Color.White);

            return ret;
        }
    }
}
