// Stand-in for DigitalRune.Windows.TextEditor: the editor's key commands (undo, redo, ask for completion).
namespace DigitalRune.Windows.TextEditor.GUI.Codons
{
    internal static class EditCommands
    {
        /// <summary>Runs the command bound to <paramref name="keyData"/>; false when none is.</summary>
        internal static bool Run(TextEditorControl editor, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Control | Keys.Z:
                    editor.Undo();
                    return true;
                case Keys.Control | Keys.Y:
                case Keys.Control | Keys.Shift | Keys.Z:
                    editor.Redo();
                    return true;
                case Keys.Control | Keys.Space:
                    editor.RequestCompletion('\0');
                    return true;
            }
            return false;
        }
    }
}
