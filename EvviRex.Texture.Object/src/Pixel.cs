/*
 * Holds one RGBA colour as four bytes, which SetColor overwrites in place and the read-only r, g,
 * b and a properties read back; a new Pixel starts with all four bytes at zero.
 */
#nullable enable
using System;
using System.Runtime.CompilerServices;

namespace EvviRex.Texture.Object
{
    public class Pixel
    {
        // pixel data at 0=Red, 1=Green, 2=Blue, 3=Alpha
        private readonly byte[] pixData;
        #region accessors
        public byte r { get { return pixData[0]; } }
        public byte g { get { return pixData[1]; } }
        public byte b { get { return pixData[2]; } }
        public byte a { get { return pixData[3]; } }
        #endregion


        public Pixel()
        {
            pixData = new byte[4];
        }

        public void SetColor(byte pix_r, byte pix_g, byte pix_b, byte pix_a)
        {
            pixData[0] = pix_r;
            pixData[1] = pix_g;
            pixData[2] = pix_b;
            pixData[3] = pix_a;
        }

        public override string ToString()
        {
            // Prints the channels in r g b a order, so a pixel set to (255, 128, 0, 255) gives
            // "[255 128 0 255]".
            return string.Format("[{0} {1} {2} {3}]", [r, g, b, a]);
        }
    }
}
