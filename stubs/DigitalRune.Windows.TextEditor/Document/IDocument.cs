// Stand-in for DigitalRune.Windows.TextEditor: the document of an editor: its text, lines, markers, read-only flag,
// file load/save and undo/redo.
using System.Text;
using DigitalRune.Windows.TextEditor.Document.LineManager;
using DigitalRune.Windows.TextEditor.Document.Markers;
using DigitalRune.Windows.TextEditor.GUI;

namespace DigitalRune.Windows.TextEditor.Document
{
    /// <summary>
    /// The document keeps its own copy of the text with '\n' breaks. Each edit selects a range in
    /// the RichTextBox, replaces the selection, then reads the box's text back, and the line list
    /// is rebuilt on the next read. Each change is stored as an offset, the removed text and the
    /// inserted text, and recording one clears redo. Single non-space letters typed right after the
    /// previous insertion merge into that undo step while redo is empty. Loading a file clears both
    /// stacks, and Undo and Redo do nothing while read-only. A file keeps its detected encoding. On
    /// save every break becomes '\r\n' if the file had any, else '\n' if it had any, else the
    /// platform's line break.
    /// </summary>
    public interface IDocument
    {
        string TextContent { get; set; }

        int TextLength { get; }

        bool ReadOnly { get; set; }

        int TotalNumberOfLines { get; }

        IList<LineSegment> LineSegmentCollection { get; }

        MarkerStrategy MarkerStrategy { get; }

        /// <summary>The line, or null when there is no such line.</summary>
        LineSegment GetLineSegment(int lineNumber);

        int GetLineNumberForOffset(int offset);

        string GetText(LineSegment segment);

        string GetText(int offset, int length);

        void Replace(int offset, int length, string text);

        TextLocation OffsetToPosition(int offset);
    }

    /// <summary>
    /// The document of a <see cref="TextEditorControl"/>. The text lives in the editor's RichTextBox with "\n" line
    /// breaks; a file keeps its own line breaks and encoding when saved. Undo and redo are kept here: Mono's
    /// RichTextBox undo restores wrong text.
    /// </summary>
    internal class EditorDocument : IDocument
    {
        sealed class Change
        {
            public int Offset;
            public string Removed;
            public string Inserted;
        }

        readonly EditorBox _box;
        readonly Action _changed;
        readonly Stack<Change> _undo = new Stack<Change>();
        readonly Stack<Change> _redo = new Stack<Change>();
        string _text = string.Empty;
        List<LineSegment> _lines;
        string _newLine = Environment.NewLine;
        Encoding _encoding = new UTF8Encoding(false);

        internal EditorDocument(EditorBox box, Action changed)
        {
            _box = box;
            _changed = changed;
            MarkerStrategy = new MarkerStrategy(box.Invalidate);
        }

        /// <summary>Set while the document itself changes the box, so the box's TextChanged is not taken as typing.</summary>
        internal bool Updating { get; private set; }

        internal string FileName { get; private set; }

        public MarkerStrategy MarkerStrategy { get; }

        public string TextContent
        {
            get { return _text; }
            set
            {
                // Replacing the whole text is a removal and an insertion: two changes, one undo step.
                var change = new Change { Offset = 0, Removed = _text, Inserted = value ?? string.Empty };
                Apply(0, _text.Length, string.Empty);
                Apply(0, 0, change.Inserted);
                Record(change);
                _box.Select(0, 0);
            }
        }

        public int TextLength => _text.Length;

        public bool ReadOnly
        {
            get { return _box.ReadOnly; }
            set { _box.ReadOnly = value; }
        }

        public int TotalNumberOfLines => Lines.Count;

        public IList<LineSegment> LineSegmentCollection => Lines.AsReadOnly();

        List<LineSegment> Lines
        {
            get
            {
                if (_lines == null)
                {
                    _lines = new List<LineSegment>();
                    int start = 0;
                    for (int i = 0; i < _text.Length; i++)
                    {
                        if (_text[i] == '\n')
                        {
                            _lines.Add(new LineSegment(_text, start, i - start));
                            start = i + 1;
                        }
                    }
                    _lines.Add(new LineSegment(_text, start, _text.Length - start));
                }
                return _lines;
            }
        }

        public LineSegment GetLineSegment(int lineNumber)
        {
            return lineNumber >= 0 && lineNumber < Lines.Count ? Lines[lineNumber] : null;
        }

        public int GetLineNumberForOffset(int offset)
        {
            int lo = 0, hi = Lines.Count - 1;
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (Lines[mid].Offset <= offset)
                    lo = mid;
                else
                    hi = mid - 1;
            }
            return lo;
        }

        public TextLocation OffsetToPosition(int offset)
        {
            int line = GetLineNumberForOffset(offset);
            return new TextLocation(offset - Lines[line].Offset, line);
        }

        public string GetText(LineSegment segment) => GetText(segment.Offset, segment.Length);

        public string GetText(int offset, int length) => _text.Substring(offset, length);

        public void Replace(int offset, int length, string text)
        {
            var change = new Change { Offset = offset, Removed = _text.Substring(offset, length), Inserted = text };
            Apply(offset, length, text);
            Record(change);
        }

        /// <summary>Takes an edit the user made in the box: finds the changed range and records it for undo.</summary>
        internal void TakeTypedChange()
        {
            string now = _box.Text;
            int prefix = 0, max = Math.Min(now.Length, _text.Length);
            while (prefix < max && now[prefix] == _text[prefix])
                prefix++;
            int suffix = 0;
            while (suffix < max - prefix && now[now.Length - 1 - suffix] == _text[_text.Length - 1 - suffix])
                suffix++;
            var change = new Change
            {
                Offset = prefix,
                Removed = _text.Substring(prefix, _text.Length - suffix - prefix),
                Inserted = now.Substring(prefix, now.Length - suffix - prefix)
            };
            SetText(now);
            // Letters typed one after another undo together.
            if (_undo.Count > 0 && change.Removed.Length == 0 && change.Inserted.Length == 1 && !char.IsWhiteSpace(change.Inserted[0]))
            {
                Change last = _undo.Peek();
                if (last.Removed.Length == 0 && last.Offset + last.Inserted.Length == change.Offset && _redo.Count == 0)
                {
                    last.Inserted += change.Inserted;
                    return;
                }
            }
            Record(change);
        }

        internal void Undo()
        {
            if (ReadOnly || _undo.Count == 0)
                return;
            Change c = _undo.Pop();
            Apply(c.Offset, c.Inserted.Length, c.Removed);
            _redo.Push(c);
            _box.Select(c.Offset + c.Removed.Length, 0);
        }

        internal void Redo()
        {
            if (ReadOnly || _redo.Count == 0)
                return;
            Change c = _redo.Pop();
            Apply(c.Offset, c.Removed.Length, c.Inserted);
            _undo.Push(c);
            _box.Select(c.Offset + c.Inserted.Length, 0);
        }

        internal void LoadFile(string fileName)
        {
            string text;
            using (var reader = new StreamReader(fileName, true))
            {
                text = reader.ReadToEnd();
                _encoding = reader.CurrentEncoding;
            }
            _newLine = text.Contains("\r\n") ? "\r\n" : text.Contains("\n") ? "\n" : Environment.NewLine;
            // Like any whole-text replacement, loading is a removal and an insertion; it cannot be undone.
            Apply(0, _text.Length, string.Empty);
            Apply(0, 0, text.Replace("\r\n", "\n").Replace('\r', '\n'));
            _undo.Clear();
            _redo.Clear();
            _box.Select(0, 0);
            FileName = fileName;
        }

        internal void SaveFile(string fileName)
        {
            File.WriteAllText(fileName, _text.Replace("\n", _newLine), _encoding);
            FileName = fileName;
        }

        void Apply(int offset, int length, string text)
        {
            Updating = true;
            try
            {
                _box.Select(offset, length);
                _box.SelectedText = text;
            }
            finally
            {
                Updating = false;
            }
            SetText(_box.Text);
        }

        void SetText(string text)
        {
            _text = text;
            _lines = null;
            _changed();
        }

        void Record(Change change)
        {
            _undo.Push(change);
            _redo.Clear();
        }
    }
}
