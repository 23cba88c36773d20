// Stand-in for DigitalRune.Windows.TextEditor: a position in the document as column (X) and line (Y), both 0-based.
namespace DigitalRune.Windows.TextEditor
{
    public struct TextLocation
    {
        public TextLocation(int column, int line)
        {
            X = column;
            Y = line;
        }

        /// <summary>Column, 0-based.</summary>
        public int X { get; set; }

        /// <summary>Line, 0-based.</summary>
        public int Y { get; set; }

        public int Column => X;

        public int Line => Y;
    }
}
