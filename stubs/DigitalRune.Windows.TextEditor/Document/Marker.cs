// Stand-in for DigitalRune.Windows.TextEditor: a marked text range, drawn as a wavy underline or a coloured block.
namespace DigitalRune.Windows.TextEditor.Document
{
    public enum MarkerType
    {
        SolidBlock,
        WaveLine
    }

    public class Marker
    {
        public Marker(int offset, int length, MarkerType markerType, Color color)
        {
            Offset = offset;
            Length = length;
            MarkerType = markerType;
            Color = color;
        }

        public int Offset { get; }

        public int Length { get; }

        public MarkerType MarkerType { get; }

        public Color Color { get; }
    }

    /// <summary>How the line with the caret is shown.</summary>
    public enum LineViewerStyle
    {
        None,
        FullRow
    }

    public class TextWord
    {
        internal TextWord(string word)
        {
            Word = word;
        }

        public string Word { get; }
    }

    public class DocumentEventArgs : EventArgs
    {
    }
}
