/*
 * Holds one RGBA color as four bytes at indexes 0 to 3, in r, g, b, a order. The properties read
 * the bytes, and SetColor writes all four at once.
 */
namespace EvviRex.TextureObject
{
    public class Pixel
    {
        private readonly byte[] pixData;

        public byte r
        {
            get { return pixData[0]; }
        }

        public byte g
        {
            get { return pixData[1]; }
        }

        public byte b
        {
            get { return pixData[2]; }
        }

        public byte a
        {
            get { return pixData[3]; }
        }

        public Pixel()
        {
            // A new pixel starts as all zeros, including alpha, until SetColor is called.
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
            return string.Format("[{0} {1} {2} {3}]", r, g, b, a);
        }
    };
}
