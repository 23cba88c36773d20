namespace EvviRex.Utils.glTf
{
    /// <summary>
    /// IEEE 754 half-precision numbers, as ASOBO-optimized glTF files store texture coordinates and colours.
    /// </summary>
    public static class Half
    {
        /// <summary>
        /// Returns the value of the 16 bits: 1 sign bit, 5 exponent bits (bias 15), 10 mantissa bits.
        /// </summary>
        public static float ToHalf(ushort bits)
        {
            int sign = (bits >> 15) == 0 ? 1 : -1;
            int exponent = (bits >> 10) & 0x1F;
            int mantissa = bits & 0x3FF;
            if (exponent == 0)
            {
                // Subnormal: no implicit leading one.
                return sign * mantissa * (float)Math.Pow(2, -24);
            }
            if (exponent == 31)
            {
                return mantissa == 0 ? sign * float.PositiveInfinity : float.NaN;
            }
            return sign * (1 + mantissa / 1024f) * (float)Math.Pow(2, exponent - 15);
        }
    }
}
