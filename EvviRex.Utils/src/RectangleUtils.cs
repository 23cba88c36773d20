/*
 * Parses the "{X=...,Y=...,Width=...,Height=...}" text of a float rectangle back into a
 * RectangleF, and throws FormatException when the four fields are absent.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace EvviRex.Utils
{
    public static class RectangleUtils
    {
        /// <summary>
        /// Unlike the point pattern, this one allows no spaces after the commas, and each lazy
        /// group stops at the next field's label.
        /// </summary>
        static readonly Regex rectangleForm = new Regex(@"X=(.*?),Y=(.*?),Width=(.*?),Height=(.*?)\}");

        /// <summary>
        /// Reads RectangleF.ToString() text back, e.g. "{X=0,Y=0.5,Width=1,Height=0.25}".
        /// </summary>
        public static RectangleF FromStringF(string text)
        {
            Match m = rectangleForm.Match(text);
            if (!m.Success)
            {
                throw new FormatException("Not a rectangle: " + text);
            }
            float Value(int group) => float.Parse(m.Groups[group].Value, NumberStyles.Float, CultureInfo.CurrentCulture);
            return new RectangleF(Value(1), Value(2), Value(3), Value(4));
        }
    }
}
