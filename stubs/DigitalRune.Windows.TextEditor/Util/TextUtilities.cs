// Stand-in for DigitalRune.Windows.TextEditor: word boundaries used by the completion window and LineSegment.GetWord.
namespace DigitalRune.Windows.TextEditor.Util
{
    internal static class TextUtilities
    {
        internal static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_';

        /// <summary>Start of the word that ends at <paramref name="offset"/>.</summary>
        internal static int FindWordStart(string text, int offset)
        {
            while (offset > 0 && IsWordChar(text[offset - 1]))
                offset--;
            return offset;
        }

        /// <summary>End (exclusive) of the word that starts at or runs through <paramref name="offset"/>.</summary>
        internal static int FindWordEnd(string text, int offset, int limit)
        {
            while (offset < limit && IsWordChar(text[offset]))
                offset++;
            return offset;
        }
    }
}
