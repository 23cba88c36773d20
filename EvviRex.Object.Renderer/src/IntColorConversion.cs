/*
 * Packs an RGB byte triple into one int, and unpacks an int into three channel fractions in the 0
 * to 1 range.
 */
using System;

namespace EvviRex.Object.Renderer
{
    public static class IntColorConversion
    {
        public static double[] IntToColor(int value)
        {
            var b = (value % 256) / 255.0;
            var g = ((value >> 8) % 256) / 255.0;
            var r = ((value >> 16) % 256) / 255.0;
            // The low byte comes first, so ColorToInt(1, 2, 3) gives 197121, which unpacks with
            // 1/255 as its first element.
            return [b, g, r];
        }

        public static int ColorToInt(byte r, byte g, byte b)
        {
            return r + 256 * g + 65536 * b;
        }
    }
}
