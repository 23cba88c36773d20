// Stand-in for DigitalRune.Windows.TextEditor: one line of the document (offset and length without the line break).
using DigitalRune.Windows.TextEditor.Util;

namespace DigitalRune.Windows.TextEditor.Document.LineManager
{
    public class LineSegment
    {
        readonly string _text;

        internal LineSegment(string text, int offset, int length)
        {
            _text = text;
            Offset = offset;
            Length = length;
        }

        public int Offset { get; }

        public int Length { get; }

        /// <summary>
        /// The word at <paramref name="column"/>: a run of letters, digits and '_', or the single other character
        /// there; null past the end of the line.
        /// </summary>
        public TextWord GetWord(int column)
        {
            if (column < 0 || column >= Length)
                return null;
            int pos = Offset + column;
            if (!TextUtilities.IsWordChar(_text[pos]))
                return new TextWord(_text.Substring(pos, 1));
            int start = Math.Max(TextUtilities.FindWordStart(_text, pos), Offset);
            int end = TextUtilities.FindWordEnd(_text, pos, Offset + Length);
            return new TextWord(_text.Substring(start, end - start));
        }
    }
}
