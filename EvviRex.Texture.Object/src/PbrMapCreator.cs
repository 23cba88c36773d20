using EvviRex.Interfaces.Interfaces;
using System;
using System.Drawing;
using System.Linq;

namespace EvviRex.Texture.Object
{
    /// <summary>
    /// class which creates different pbr maps
    /// </summary>
    public static class PbrMapCreator
    {
        /// <summary>
        /// creates a new pbr map from a p3d map
        /// </summary>
        /// <param name="p3dMap"></param>
        /// <returns></returns>
        public static ITextureImage ConvertTextureImage(ITextureImage p3dMap)
        {
            // Red and green are assigned in the initializer, so the inversion below applies to the
            // copied alpha data, not the source.
            var newImage = new TextureImage(p3dMap.Width, p3dMap.Height)
            {
                RedChannel = p3dMap.GreenChannel, // roughness in R
                GreenChannel = p3dMap.AlphaChannel, // ao
            };


            // Inverting here makes the output green the inverse of the source alpha.
            newImage.InvertChannel(TextureChannel.G);
            // metallic in B
            newImage.BlueChannel = p3dMap.RedChannel; // metallic

            // Alpha is forced to white, so nothing from the source alpha survives except through
            // green.
            newImage.AlphaChannel = new TextureImage(p3dMap.Width, p3dMap.Height, Color.White);

            return newImage;
        }

        /// <summary>
        /// creates a new p3d map from a msfs map
        /// </summary>
        /// <param name="msfsMap"></param>
        /// <returns></returns>
        public static ITextureImage ConvertTextureImageBack(ITextureImage msfsMap)
        {
            var newImage = new TextureImage(msfsMap.Width, msfsMap.Height)
            {
                RedChannel = msfsMap.BlueChannel, // metallic in R
                GreenChannel = msfsMap.RedChannel, // roughness in g
                AlphaChannel = msfsMap.GreenChannel, // ao in A
            };

            // Inverting alpha undoes the green inversion done in the forward conversion, so a
            // round trip keeps the original values.
            newImage.InvertChannel(TextureChannel.A);

            return newImage;
        }

    }
}
