// Stand-in for DigitalRune.Windows.TextEditor: the editor control. A RichTextBox holds the text; over it the control
// draws markers (wavy underline, coloured block), the caret row and a ruler at column 80, and shows the completion
// list and tooltips that its events ask for.
using DigitalRune.Windows.TextEditor.Document;
using DigitalRune.Windows.TextEditor.GUI.Completion;

namespace DigitalRune.Windows.TextEditor.GUI
{
    /// <summary>
    /// A typed character that is not a control character is kept at KeyPress. When the box's
    /// TextChanged follows and the document is not changing the box itself, the edit is recorded
    /// for undo. It then refilters an open list, or otherwise raises CompletionRequest with that
    /// character; Ctrl+Space raises it with '\0'. Up, Down, PageUp, PageDown, Enter, Tab and Escape
    /// pressed without modifiers go to an open list first. A mouse resting for 500 ms raises
    /// ToolTipRequest, and a handler's ShowToolTip text shows for 30 seconds. A right click outside
    /// the selection moves the caret there before ContextMenuRequest. Each paint draws the caret
    /// row, a ruler at column 80 measured from the width of 'M', and the markers line by line; no
    /// syntax colouring is drawn, and the icon bar is an empty panel.
    /// </summary>
    public class TextEditorControl : UserControl
    {
        const int RulerColumn = 80;
        readonly EditorBox _box;
        readonly Panel _iconBar = new Panel { Dock = DockStyle.Left, Width = 18, BackColor = SystemColors.Control };
        readonly EditorDocument _document;
        readonly TextArea _textArea;
        readonly CompletionWindow _completion;
        readonly ToolTip _toolTip = new ToolTip();
        readonly Timer _hoverTimer = new Timer { Interval = 500 };
        Point _hoverPoint;
        char _typed;
        bool _iconBarVisible = true;
        bool _showVRuler = true;
        LineViewerStyle _lineViewerStyle;

        public TextEditorControl()
        {
            _box = new EditorBox(this) { Dock = DockStyle.Fill };
            Controls.Add(_box);
            Controls.Add(_iconBar);
            _document = new EditorDocument(_box, () =>
            {
                DocumentChanged?.Invoke(this, new DocumentEventArgs());
                _box.Invalidate();
            });
            _textArea = new TextArea(_document, new Caret(_box, _document));
            _completion = new CompletionWindow(this, _box, _textArea);

            _box.TextChanged += BoxTextChanged;
            _box.KeyDown += (s, e) =>
            {
                if (_completion.Visible && e.Modifiers == Keys.None && _completion.KeyDown(e.KeyCode))
                    e.Handled = e.SuppressKeyPress = true;
            };
            _box.KeyPress += (s, e) =>
            {
                if (!char.IsControl(e.KeyChar) && !_box.ReadOnly)
                    _typed = e.KeyChar;
            };
            _box.SelectionChanged += (s, e) =>
            {
                if (_completion.Visible && !_document.Updating)
                    _completion.TextChanged();
                if (_lineViewerStyle == LineViewerStyle.FullRow)
                    _box.Invalidate();
            };
            _box.MouseDown += (s, e) =>
            {
                _completion.Close();
                _toolTip.Hide(_box);
            };
            _box.MouseUp += BoxMouseUp;
            _box.MouseMove += (s, e) =>
            {
                if (Math.Abs(e.X - _hoverPoint.X) + Math.Abs(e.Y - _hoverPoint.Y) > 3)
                    _toolTip.Hide(_box);
                _hoverPoint = e.Location;
                _hoverTimer.Stop();
                _hoverTimer.Start();
            };
            _box.MouseLeave += (s, e) => _hoverTimer.Stop();
            _hoverTimer.Tick += (s, e) =>
            {
                _hoverTimer.Stop();
                RequestToolTip(_hoverPoint);
            };
        }

        public event EventHandler<DocumentEventArgs> DocumentChanged;

        /// <summary>Raised for each character typed (Key) and for Ctrl+Space (Key '\0').</summary>
        public event EventHandler<CompletionEventArgs> CompletionRequest;

        /// <summary>Raised when the mouse rests over the text.</summary>
        public event EventHandler<ToolTipRequestEventArgs> ToolTipRequest;

        /// <summary>Raised on a right click, after the caret moved to the clicked place; the location is in this control.</summary>
        public event MouseEventHandler ContextMenuRequest;

        public IDocument Document => _document;

        public TextArea ActiveTextAreaControl => _textArea;

        public override string Text
        {
            get { return _document == null ? base.Text : _document.TextContent; }
            set
            {
                if (_document == null)
                    base.Text = value;
                else
                    _document.TextContent = value;
            }
        }

        public bool IsReadOnly
        {
            get { return _document.ReadOnly; }
            set { _document.ReadOnly = value; }
        }

        public bool IsIconBarVisible
        {
            get { return _iconBarVisible; }
            set { _iconBar.Visible = _iconBarVisible = value; }
        }

        public bool ShowVRuler
        {
            get { return _showVRuler; }
            set
            {
                _showVRuler = value;
                _box.Invalidate();
            }
        }

        public LineViewerStyle LineViewerStyle
        {
            get { return _lineViewerStyle; }
            set
            {
                _lineViewerStyle = value;
                _box.Invalidate();
            }
        }

        public bool CompletionWindowVisible => _completion.Visible;

        public void LoadFile(string fileName)
        {
            _completion.Close();
            _document.LoadFile(fileName);
        }

        public void SaveFile(string fileName)
        {
            _document.SaveFile(fileName);
        }

        public void Undo()
        {
            _completion.Close();
            _document.Undo();
        }

        public void Redo()
        {
            _completion.Close();
            _document.Redo();
        }

        /// <summary>
        /// Lists the provider's entries for the caret position. With <paramref name="openingFromTab"/> the list only
        /// opens when an entry starts with the word before the caret; otherwise it then shows all entries.
        /// </summary>
        public void ShowCompletionWindow(ICompletionDataProvider provider, char trigger, bool openingFromTab)
        {
            ICompletionData[] data = provider.GenerateCompletionData(_document.FileName, _textArea, trigger);
            if (data != null && data.Length > 0)
                _completion.Open(provider.ImageList, data, openingFromTab);
        }

        internal void RequestCompletion(char key)
        {
            CompletionRequest?.Invoke(this, new CompletionEventArgs(key));
        }

        void BoxTextChanged(object sender, EventArgs e)
        {
            if (_document.Updating)
                return;
            _document.TakeTypedChange();
            char typed = _typed;
            _typed = '\0';
            if (_completion.Visible)
                _completion.TextChanged();
            else if (typed != '\0')
                RequestCompletion(typed);
        }

        void BoxMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            int index = _box.GetCharIndexFromPosition(e.Location);
            if (_box.SelectionLength == 0 || index < _box.SelectionStart || index >= _box.SelectionStart + _box.SelectionLength)
                _box.Select(index, 0);
            ContextMenuRequest?.Invoke(this, new MouseEventArgs(e.Button, e.Clicks, e.X + _box.Left, e.Y + _box.Top, e.Delta));
        }

        void RequestToolTip(Point point)
        {
            if (ToolTipRequest == null || _document.TextLength == 0)
                return;
            int index = _box.GetCharIndexFromPosition(point);
            TextLocation location = _document.OffsetToPosition(index);
            var line = _document.GetLineSegment(location.Y);
            Point charPos = _box.GetPositionFromCharIndex(index);
            int lineEndX = _box.GetPositionFromCharIndex(line.Offset + line.Length).X;
            bool inDocument = location.X < line.Length && point.X < lineEndX
                              && point.Y >= charPos.Y && point.Y < charPos.Y + _box.Font.Height;
            var args = new ToolTipRequestEventArgs(location, inDocument);
            ToolTipRequest(this, args);
            if (args.ToolTipShown)
                _toolTip.Show(args.ToolTipText, _box, point.X, point.Y + _box.Font.Height + 4, 30000);
        }

        /// <summary>Draws the caret row, the ruler and the markers over the text.</summary>
        internal void PaintOverlay(Graphics g)
        {
            int lineHeight = _box.Font.Height;
            string text = _document.TextContent;
            if (_lineViewerStyle == LineViewerStyle.FullRow)
            {
                int y = _box.GetPositionFromCharIndex(_document.GetLineSegment(_textArea.Caret.Line).Offset).Y;
                using (var brush = new SolidBrush(Color.FromArgb(40, SystemColors.Highlight)))
                    g.FillRectangle(brush, 0, y, _box.ClientSize.Width, lineHeight);
            }
            if (_showVRuler)
            {
                float charWidth = TextRenderer.MeasureText(g, new string('M', 10), _box.Font, Size.Empty, TextFormatFlags.NoPadding).Width / 10f;
                int x = _box.GetPositionFromCharIndex(0).X + (int)(RulerColumn * charWidth);
                g.DrawLine(Pens.LightGray, x, 0, x, _box.ClientSize.Height);
            }
            foreach (Marker marker in _document.MarkerStrategy.Markers)
            {
                int start = Math.Min(marker.Offset, text.Length);
                int end = Math.Min(marker.Offset + marker.Length, text.Length);
                if (end <= start)
                    continue;
                for (int lineNo = _document.GetLineNumberForOffset(start); lineNo <= _document.GetLineNumberForOffset(end); lineNo++)
                {
                    var line = _document.GetLineSegment(lineNo);
                    int from = Math.Max(start, line.Offset);
                    int to = Math.Min(end, line.Offset + line.Length);
                    if (to <= from)
                        continue;
                    Point p = _box.GetPositionFromCharIndex(from);
                    int x2 = _box.GetPositionFromCharIndex(to).X;
                    if (p.Y + lineHeight < 0 || p.Y > _box.ClientSize.Height)
                        continue;
                    DrawMarker(g, marker, p.X, x2, p.Y, lineHeight);
                }
            }
        }

        static void DrawMarker(Graphics g, Marker marker, int x1, int x2, int y, int lineHeight)
        {
            if (marker.MarkerType == MarkerType.SolidBlock)
            {
                using (var brush = new SolidBrush(Color.FromArgb(110, marker.Color)))
                    g.FillRectangle(brush, x1, y, x2 - x1, lineHeight);
                return;
            }
            int baseY = y + lineHeight - 3;
            var points = new List<Point>();
            for (int x = x1, i = 0; x <= x2; x += 2, i++)
                points.Add(new Point(x, i % 2 == 0 ? baseY : baseY + 2));
            if (points.Count > 1)
            {
                using (var pen = new Pen(marker.Color))
                    g.DrawLines(pen, points.ToArray());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _hoverTimer.Dispose();
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class ToolTipRequestEventArgs : EventArgs
    {
        internal ToolTipRequestEventArgs(TextLocation logicalPosition, bool inDocument)
        {
            LogicalPosition = logicalPosition;
            InDocument = inDocument;
        }

        /// <summary>Line (Y) and column (X) under the mouse.</summary>
        public TextLocation LogicalPosition { get; }

        /// <summary>True when the mouse is over a character of the text.</summary>
        public bool InDocument { get; }

        public bool ToolTipShown => ToolTipText != null;

        internal string ToolTipText { get; private set; }

        public void ShowToolTip(string text)
        {
            ToolTipText = text;
        }
    }
}
