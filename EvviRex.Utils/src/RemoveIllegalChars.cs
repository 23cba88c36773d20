namespace EvviRex.Utils
{
    /// <summary>
    /// Makes a name safe as a file name on Windows (and in the simulator formats): characters
    /// Windows forbids in file names become '_'.
    /// </summary>
    public static class RemoveIllegalChars
    {
        static readonly char[] illegal = "<>:\"/\\|?*".ToCharArray();

        /// <summary>
        /// With stripSpaces, spaces are dropped as well: "my part?" gives "mypart_".
        /// </summary>
        public static string FromString(string text, bool stripSpaces)
        {
            var chars = text.Where(c => !(stripSpaces && c == ' '))
                .Select(c => c < 32 || Array.IndexOf(illegal, c) >= 0 ? '_' : c);
            return new string(chars.ToArray());
        }
    }
}
