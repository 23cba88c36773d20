/*
 * Turns JSON number arrays into Color values, either directly or by scaling an RGB triple so its
 * largest channel is at most one.
 */
using EvviRex.ObjectModel3D;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace EvviRex.ObjectReader
{
    public static class JsonHelper
    {
        public static Color GetColor(JArray array)
        {
            // Only three or four elements are accepted; any other count throws.
            if (array.Count == 3)
                return new Color((double)array[0], (double)array[1], (double)array[2]);
            else if (array.Count == 4)
                return new Color((double)array[0], (double)array[1], (double)array[2], (double)array[3]);
            throw new NotSupportedException("Unexpected number of elements in color array");
        }

        public static Color GetColorAndFactor(JArray array, out double multiplier)
        {
            if (array.Count >= 3)
            {
                var r = (double)array[0];
                var g = (double)array[1];
                var b = (double)array[2];
                // Example: [2, 1, 0.5] gives multiplier 2 and color (1, 0.5, 0.25); channels all
                // at most 1 keep multiplier 1. Elements after the third are ignored.
                multiplier = Math.Max(1, Math.Max(r, Math.Max(g, b)));
                return new Color(r/multiplier, g/multiplier, b/multiplier);
            }
            throw new NotSupportedException("Unexpected number of elements in color array");
        }
    }
}
