// Stand-in for DigitalRune.Windows.TextEditor: the RichTextBox that holds and shows the text; the editor paints its
// markers, caret row and ruler over it after each paint.
using DigitalRune.Windows.TextEditor.GUI.Codons;

namespace DigitalRune.Windows.TextEditor.GUI
{
    internal class EditorBox : RichTextBox
    {
        const int WM_PAINT = 0x000F;
        readonly TextEditorControl _editor;

        internal EditorBox(TextEditorControl editor)
        {
            _editor = editor;
            BorderStyle = BorderStyle.None;
            WordWrap = false;
            AcceptsTab = true;
            DetectUrls = false;
            ScrollBars = RichTextBoxScrollBars.Both;
            BackColor = SystemColors.Window;
            Font = new Font(FontFamily.GenericMonospace, 10f);
        }

        protected override void WndProc(ref Message m)
        {
            // A paint of part of the box would leave the overlay of the rest drawn twice (translucent markers
            // darken): each paint redraws the whole box.
            if (m.Msg == WM_PAINT)
                Invalidate();
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT && IsHandleCreated)
            {
                using (Graphics g = CreateGraphics())
                    _editor.PaintOverlay(g);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return EditCommands.Run(_editor, keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return _editor.CompletionWindowVisible || base.IsInputKey(keyData);
        }
    }
}
