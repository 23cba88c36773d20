// Stand-in for DigitalRune.Windows.TextEditor: the text area of an editor (its document and caret) and the caret.
using DigitalRune.Windows.TextEditor.Document;

namespace DigitalRune.Windows.TextEditor.GUI
{
    /// <summary>
    /// The caret is the RichTextBox's selection start, cut to the text length. PositionChanged
    /// fires only when that start moves. Setting Line, Column or Position clamps to the document
    /// and the line, then scrolls to the caret.
    /// </summary>
    public class TextArea
    {
        internal TextArea(IDocument document, Caret caret)
        {
            Document = document;
            Caret = caret;
        }

        public IDocument Document { get; }

        public Caret Caret { get; }
    }

    public class Caret
    {
        readonly EditorBox _box;
        readonly IDocument _document;
        int _lastOffset;

        internal Caret(EditorBox box, IDocument document)
        {
            _box = box;
            _document = document;
            box.SelectionChanged += (s, e) =>
            {
                if (_box.SelectionStart != _lastOffset)
                {
                    _lastOffset = _box.SelectionStart;
                    PositionChanged?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        public event EventHandler PositionChanged;

        public int Offset => Math.Min(_box.SelectionStart, _document.TextLength);

        public int Line
        {
            get { return _document.GetLineNumberForOffset(Offset); }
            set { Position = new TextLocation(Column, value); }
        }

        public int Column
        {
            get { return Offset - _document.GetLineSegment(Line).Offset; }
            set { Position = new TextLocation(value, Line); }
        }

        /// <summary>Line and column; values past the document or the line end are clamped to it.</summary>
        public TextLocation Position
        {
            get { return _document.OffsetToPosition(Offset); }
            set
            {
                var line = _document.GetLineSegment(Math.Max(0, Math.Min(value.Y, _document.TotalNumberOfLines - 1)));
                MoveTo(line.Offset + Math.Max(0, Math.Min(value.X, line.Length)));
            }
        }

        /// <summary>Scrolls the caret into view.</summary>
        public void UpdateCaretPosition()
        {
            _box.ScrollToCaret();
        }

        internal void MoveTo(int offset)
        {
            _box.Select(offset, 0);
            _box.ScrollToCaret();
        }
    }
}
