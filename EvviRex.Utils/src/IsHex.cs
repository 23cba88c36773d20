namespace EvviRex.Utils
{
    public static class IsHex
    {
        /// <summary>
        /// True when every character is a hex digit (0-9, a-f, A-F); an empty string gives false.
        /// </summary>
        public static bool OnlyHexInString(string test)
        {
            return test.Length > 0 && test.All(Uri.IsHexDigit);
        }
    }
}
