using System.Globalization;
using System.Text.RegularExpressions;

namespace EvviRex.Utils
{
    /// <summary>
    /// Latitudes and longitudes as the scenery XML writes them: a plain decimal ("47.5", "-8.25")
    /// or a hemisphere letter with degrees, minutes and seconds ("N47 30 0.0", "W8 15.0").
    /// </summary>
    public static class CoordinateString
    {
        static readonly Regex hemisphereForm = new Regex(@"^\s*([NSEW])\s*([\d.]+)(?:[\s:°]+([\d.]+))?(?:[\s:']+([\d.]+))?[\s""]*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Throws FormatException for text in neither form.
        /// </summary>
        public static double StringToCoordinate(string text)
        {
            Match m = hemisphereForm.Match(text);
            if (!m.Success)
            {
                return Converter.ToDouble(text.Trim());
            }

            double value = Converter.ToDouble(m.Groups[2].Value);
            if (m.Groups[3].Success)
            {
                value += Converter.ToDouble(m.Groups[3].Value) / 60.0;
            }
            if (m.Groups[4].Success)
            {
                value += Converter.ToDouble(m.Groups[4].Value) / 3600.0;
            }
            char hemisphere = char.ToUpperInvariant(m.Groups[1].Value[0]);
            return hemisphere == 'S' || hemisphere == 'W' ? -value : value;
        }

        /// <summary>
        /// A file-name-safe tag of a point in whole degrees and minutes: 47.5, 8.25 gives "N4730E00815".
        /// </summary>
        public static string CoordinateToStringDdMm(double latitude, double longitude) =>
            DegreesMinutes(latitude, 'N', 'S', 2) + DegreesMinutes(longitude, 'E', 'W', 3);

        static string DegreesMinutes(double value, char positive, char negative, int degreeDigits)
        {
            int totalMinutes = (int)Math.Floor(Math.Abs(value) * 60.0 + 1e-9);
            return (value < 0 ? negative : positive) +
                (totalMinutes / 60).ToString(new string('0', degreeDigits), CultureInfo.InvariantCulture) +
                (totalMinutes % 60).ToString("00", CultureInfo.InvariantCulture);
        }
    }
}
