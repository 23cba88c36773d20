using EvviRex.Interfaces.Interfaces;
using System;
using System.Drawing;
using System.Linq;

namespace EvviRex.Texture.Object
{
    /// <summary>
    /// class wich creates different normal maps
    /// </summary>
    public static class NormalMapCreator
    {
        /// <summary>
        ///  creates a new P3D normal map from an fs normal map
        /// </summary>
        /// <param name="nmap"></param>
        /// <returns></returns>
        public static TextureImage ConvertTextureImage(ITextureImage nmap)
        {
            // The source red channel becomes alpha and red is filled black, so the normal's X
            // component lives in alpha in the result.
            var newImage = new TextureImage(nmap.Width, nmap.Height)
            {
                AlphaChannel = nmap.RedChannel,
                RedChannel = new TextureImage(nmap.Width, nmap.Height, Color.Black),
                GreenChannel = nmap.GreenChannel
            };

            // invert g channel
            newImage.InvertChannel(TextureChannel.G);

            // create b channel
            newImage.BlueChannel = new TextureImage(nmap.Width, nmap.Height, Color.White);

            // Blue is white after this point, so any Z data from the source is not carried over.
            return newImage;
        }

        /// <summary>
        /// creates a new FS normal map from a P3D normal map
        /// </summary>
        /// <param name="fsnmap"></param>
        /// <returns></returns>
        public static TextureImage ConvertTextureImageBack(ITextureImage fsnmap)
        {
            // Only alpha and green of the source are read; its red and blue channels are ignored.
            var newImage = new TextureImage(fsnmap.Width, fsnmap.Height)
            {
                RedChannel = fsnmap.AlphaChannel,
                GreenChannel = fsnmap.GreenChannel,
            };

            // invert g channel
            newImage.InvertChannel(TextureChannel.G);

            // remove blue and alpha channel
            newImage.BlueChannel = new TextureImage(fsnmap.Width, fsnmap.Height, Color.White);
            // White alpha and blue are written after the green inversion, so neither is affected
            // by it.
            newImage.AlphaChannel = new TextureImage(fsnmap.Width, fsnmap.Height, Color.White);

            return newImage;
        }


    }
}
