using System.Globalization;

namespace EvviRex.Utils
{
    /// <summary>
    /// Number parsing and formatting for files and scripts: numbers are read and written with the
    /// invariant culture ('.' as decimal point), whatever the machine's culture. Where allowCurrentCulture
    /// is set, text that is no invariant number is tried again in the machine's culture.
    /// </summary>
    public static class Converter
    {
        const NumberStyles FloatStyle = NumberStyles.Float;

        /// <summary>
        /// Throws FormatException when the text is no number.
        /// </summary>
        public static double ToDouble(string value) => double.Parse(value, FloatStyle, CultureInfo.InvariantCulture);

        /// <summary>
        /// Returns defaultValue when the text is null or no number.
        /// </summary>
        public static double ToDouble(this string value, double defaultValue, bool allowCurrentCulture = false)
        {
            if (double.TryParse(value, FloatStyle, CultureInfo.InvariantCulture, out double result) ||
                (allowCurrentCulture && double.TryParse(value, FloatStyle, CultureInfo.CurrentCulture, out result)))
            {
                return result;
            }
            return defaultValue;
        }

        public static float ToFloat(string value) => float.Parse(value, FloatStyle, CultureInfo.InvariantCulture);

        public static float ToFloat(string value, float defaultValue) =>
            float.TryParse(value, FloatStyle, CultureInfo.InvariantCulture, out float result) ? result : defaultValue;

        public static int ToInt(string value) => int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);

        public static int ToInt(string value, int defaultValue) =>
            int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;

        public static uint ToUInt(string value) => uint.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);

        /// <summary>
        /// Writes without exponent (file formats such as .x and .tsc read plain decimals), up to 15
        /// significant digits: 0.00001 gives "0.00001", 2.5 gives "2.5".
        /// </summary>
        public static string ToString(double value, bool useCurrentCulture = false) =>
            value.ToString("0.###############", useCurrentCulture ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);

        public static string ToString(float value, bool useCurrentCulture = false) =>
            value.ToString("0.#########", useCurrentCulture ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
    }
}
