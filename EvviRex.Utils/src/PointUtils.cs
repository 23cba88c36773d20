/*
 * Parses the "{X=..., Y=...}" text of a float point back into a PointF, and throws FormatException
 * when the text lacks that pattern.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace EvviRex.Utils
{
    public static class PointUtils
    {
        static readonly Regex pointForm = new Regex(@"X=(.*?),\s*Y=(.*?)\}");

        /// <summary>
        /// Reads PointF.ToString() text back, e.g. "{X=0.5, Y=0.25}".
        /// </summary>
        public static PointF FromStringF(string text)
        {
            Match m = pointForm.Match(text);
            if (!m.Success)
            {
                throw new FormatException("Not a point: " + text);
            }
            // Numbers are read in the current culture, and a group that is not a number makes
            // float.Parse throw.
            float Value(int group) => float.Parse(m.Groups[group].Value, NumberStyles.Float, CultureInfo.CurrentCulture);
            return new PointF(Value(1), Value(2));
        }
    }
}
