// Stand-in for DigitalRune.Windows.TextEditor: the completion list shown below the caret, with the description of
// the selected entry beside it. It lists the entries that start with the word before the caret and follows typing.
using DigitalRune.Windows.TextEditor.Util;

namespace DigitalRune.Windows.TextEditor.GUI.Completion
{
    /// <summary>
    /// The list is a ListBox and the description a Label, placed inside the host control at
    /// positions taken from the RichTextBox's characters. Open sorts the entries ignoring case and
    /// fixes the word start at the caret. Filter then keeps only the entries starting with the text
    /// from there to the caret, ignoring case. Typing closes the list when that text holds a
    /// non-word character, the caret moves before the word start, or nothing matches. Enter, Tab or
    /// a double click replaces the text from the word start to the caret through the selected
    /// entry's InsertAction.
    /// </summary>
    internal class CompletionWindow
    {
        const int MaxRows = 10;
        readonly Control _host;
        readonly EditorBox _box;
        readonly TextArea _textArea;
        readonly ListBox _list = new ListBox { Visible = false, TabStop = false, DrawMode = DrawMode.OwnerDrawFixed, Width = 260, BackColor = SystemColors.Window, IntegralHeight = false };
        readonly Label _description = new Label { Visible = false, AutoSize = true, MaximumSize = new Size(420, 0), BackColor = SystemColors.Info, ForeColor = SystemColors.InfoText, BorderStyle = BorderStyle.FixedSingle, Padding = new Padding(2) };
        ICompletionData[] _all = new ICompletionData[0];
        ImageList _images;
        int _wordStart;

        internal CompletionWindow(Control host, EditorBox box, TextArea textArea)
        {
            _host = host;
            _box = box;
            _textArea = textArea;
            _list.ItemHeight = Math.Max(16, box.Font.Height + 2);
            _list.Font = box.Font;
            host.Controls.Add(_list);
            host.Controls.Add(_description);
            _list.DrawItem += DrawItem;
            _list.SelectedIndexChanged += (s, e) => ShowDescription();
            _list.Click += (s, e) => _box.Focus();
            _list.DoubleClick += (s, e) => Insert();
        }

        internal bool Visible => _list.Visible;

        /// <summary>Shows <paramref name="data"/>; with nothing matching the word before the caret it shows all entries, or nothing when <paramref name="closeWhenNothingMatches"/>.</summary>
        internal void Open(ImageList images, ICompletionData[] data, bool closeWhenNothingMatches)
        {
            _images = images;
            _all = data.OrderBy(d => d.Text, StringComparer.OrdinalIgnoreCase).ToArray();
            _wordStart = TextUtilities.FindWordStart(_textArea.Document.TextContent, _textArea.Caret.Offset);
            if (!Filter() && !closeWhenNothingMatches)
                Fill(_all);
            if (_list.Items.Count == 0)
                return;
            Point p = _box.GetPositionFromCharIndex(_wordStart);
            p.Offset(_box.Left, _box.Top + _box.Font.Height + 2);
            _list.Height = Math.Min(_list.Items.Count, MaxRows) * _list.ItemHeight + 4;
            if (p.Y + _list.Height > _host.ClientSize.Height)
                p.Y = Math.Max(0, p.Y - _list.Height - _box.Font.Height - 4);
            _list.Location = new Point(Math.Max(0, Math.Min(p.X, _host.ClientSize.Width - _list.Width)), p.Y);
            _list.Visible = true;
            _list.BringToFront();
            ShowDescription();
            _box.Focus();
        }

        /// <summary>Follows the text after a change: lists the entries that match the word typed so far, closes when none does.</summary>
        internal void TextChanged()
        {
            if (!Filter())
                Close();
            else
                ShowDescription();
        }

        /// <summary>Keys while the list is shown; true when the list used the key.</summary>
        internal bool KeyDown(Keys key)
        {
            int count = _list.Items.Count;
            switch (key)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.PageUp:
                case Keys.PageDown:
                    int step = key == Keys.Up ? -1 : key == Keys.Down ? 1 : key == Keys.PageUp ? -MaxRows : MaxRows;
                    _list.SelectedIndex = Math.Max(0, Math.Min(count - 1, _list.SelectedIndex + step));
                    return true;
                case Keys.Enter:
                case Keys.Tab:
                    Insert();
                    return true;
                case Keys.Escape:
                    Close();
                    return true;
            }
            return false;
        }

        internal void Close()
        {
            _list.Visible = false;
            _description.Visible = false;
        }

        void Insert()
        {
            var data = _list.SelectedItem as ICompletionData;
            Close();
            _box.Focus();
            if (data != null && _textArea.Caret.Offset >= _wordStart)
                data.InsertAction(_textArea, _wordStart);
        }

        bool Filter()
        {
            string text = _textArea.Document.TextContent;
            int caret = _textArea.Caret.Offset;
            if (caret < _wordStart)
                return false;
            string prefix = text.Substring(_wordStart, caret - _wordStart);
            if (!prefix.All(TextUtilities.IsWordChar))
                return false;
            var matches = _all.Where(d => d.Text != null && d.Text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToArray();
            if (matches.Length == 0)
                return false;
            Fill(matches);
            return true;
        }

        void Fill(ICompletionData[] items)
        {
            _list.BeginUpdate();
            _list.Items.Clear();
            _list.Items.AddRange(items);
            _list.SelectedIndex = 0;
            _list.EndUpdate();
        }

        void ShowDescription()
        {
            var data = _list.SelectedItem as ICompletionData;
            _description.Visible = _list.Visible && data != null && !string.IsNullOrEmpty(data.Description) && data.Description != data.Text;
            if (!_description.Visible)
                return;
            _description.Text = data.Description;
            int x = _list.Right + 2;
            if (x + _description.Width > _host.ClientSize.Width)
                x = Math.Max(0, _list.Left - _description.Width - 2);
            _description.Location = new Point(x, _list.Top);
            _description.BringToFront();
        }

        void DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
                return;
            e.DrawBackground();
            var data = (ICompletionData)_list.Items[e.Index];
            int x = e.Bounds.X + 2;
            if (_images != null && data.ImageIndex >= 0 && data.ImageIndex < _images.Images.Count)
                e.Graphics.DrawImage(_images.Images[data.ImageIndex], x, e.Bounds.Y);
            x += 18;
            TextRenderer.DrawText(e.Graphics, data.Text, _list.Font, new Point(x, e.Bounds.Y + 1), e.ForeColor);
            e.DrawFocusRectangle();
        }
    }
}
