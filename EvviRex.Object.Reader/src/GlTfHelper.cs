/*
 * Converts glTF JSON color arrays into Color values, either taking the components as given or
 * scaling RGB down into range and returning the scale separately.
 */
using System;
using EvviRex.Object.DataModel;
using Newtonsoft.Json.Linq;

namespace EvviRex.Object.Reader
{
    public static class GlTfHelper
    {
        /// <summary>
        /// Three elements give an RGB color and four give RGBA; any other count throws.
        /// </summary>
        public static Color GetColor(JArray array)
        {
            switch (array.Count)
            {
                case 3:
                    return new Color((double)array[0], (double)array[1], (double)array[2]);

                case 4:
                    return new Color((double)array[0], (double)array[1], (double)array[2], (double)array[3]);

                default:
                    throw new NotSupportedException("Unexpected number of elements in color array");
            }
        }

        /// <summary>
        /// Divides the first three components by the larger of 1 and their maximum, so [2, 1, 0.5]
        /// yields (1, 0.5, 0.25) with multiplier 2, while [0.2, 0.4, 0.6] stays unchanged with
        /// multiplier 1; a fourth element is ignored.
        /// </summary>
        public static Color GetColorAndFactor(JArray array, out double multiplier)
        {
            switch (array.Count)
            {
                case int i when i >= 3:
                    var red = (double)array[0];
                    var green = (double)array[1];
                    var blue = (double)array[2];

                    multiplier = Math.Max(1, Math.Max(red, Math.Max(green, blue)));

                    return new Color(red / multiplier, green / multiplier, blue / multiplier);

                default:
                    throw new NotSupportedException("Unexpected number of elements in color array");
            }
        }
    }
}
