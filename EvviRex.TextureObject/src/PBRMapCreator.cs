/*
 * Moves channels between two layouts of a combined map. ConvertTextureImage builds red from green,
 * green from inverted alpha, blue from red and a fully opaque alpha. ConvertTextureImageBack
 * reverses that mapping and leaves blue at zero.
 */
using System.Drawing;

namespace EvviRex.TextureObject
{
    public static class PBRMapCreator
    {
        public static TextureImage ConvertTextureImage(TextureImage p3dMap)
        {
            TextureImage msfsMap = new TextureImage(p3dMap.Size.Width, p3dMap.Size.Height)
            {
                RedChannel = p3dMap.GreenChannel,
                GreenChannel = p3dMap.AlphaChannel,
            };
            // Inverts after the copy, so the result's green is 255 minus the source alpha, e.g.
            // alpha 200 becomes 55.
            msfsMap.InvertChannel(TextureChannel.G);
            msfsMap.BlueChannel = p3dMap.RedChannel;
            // SetChannel reads the first byte of each pixel of this white image, so every alpha
            // becomes 255.
            msfsMap.AlphaChannel = new TextureImage(p3dMap.Size.Width, p3dMap.Size.Height, Color.White);
            return msfsMap;
        }

        public static TextureImage ConvertTextureImageBack(TextureImage msfsMap)
        {
            TextureImage p3dMap = new TextureImage(msfsMap.Size.Width, msfsMap.Size.Height)
            {
                RedChannel = msfsMap.BlueChannel,
                GreenChannel = msfsMap.RedChannel,
                AlphaChannel = msfsMap.GreenChannel
            };
            // Forward conversion stored 255 - a in green, so inverting again gives back the
            // original alpha a.
            p3dMap.InvertChannel(TextureChannel.A);
            return p3dMap;
        }
    }
}
