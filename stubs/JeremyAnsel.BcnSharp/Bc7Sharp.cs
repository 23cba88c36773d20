// Stand-in for JeremyAnsel.BcnSharp: Bc7Sharp.Decode, handed on to BCnEncoder.Net's BC7 decoder.
using BCnEncoder.Decoder;
using BCnEncoder.Shared;

namespace JeremyAnsel.BcnSharp
{
    public static class Bc7Sharp
    {
        /// <summary>
        /// Decodes BC7 blocks of a width x height image to 4 bytes a pixel, in the B, G, R, A byte order of the
        /// texture images the caller fills (the order of a 32 bpp ARGB bitmap).
        /// </summary>
        public static byte[] Decode(byte[] data, int width, int height)
        {
            ColorRgba32[] pixels = new BcDecoder().DecodeRaw(data, width, height, CompressionFormat.Bc7);
            var result = new byte[width * height * 4];
            for (int i = 0; i < width * height; i++)
            {
                result[4 * i] = pixels[i].b;
                result[4 * i + 1] = pixels[i].g;
                result[4 * i + 2] = pixels[i].r;
                result[4 * i + 3] = pixels[i].a;
            }
            return result;
        }
    }
}
