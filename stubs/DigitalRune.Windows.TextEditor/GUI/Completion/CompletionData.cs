// Stand-in for DigitalRune.Windows.TextEditor: completion entries and their providers.
using DigitalRune.Windows.TextEditor.Snippets;

namespace DigitalRune.Windows.TextEditor.GUI.Completion
{
    /// <summary>One entry of the completion list.</summary>
    public interface ICompletionData
    {
        /// <summary>Text shown in the list.</summary>
        string Text { get; }

        string Description { get; }

        int ImageIndex { get; }

        /// <summary>Replaces the text from <paramref name="wordStart"/> to the caret with this entry.</summary>
        void InsertAction(TextArea textArea, int wordStart);
    }

    public interface ICompletionDataProvider
    {
        ImageList ImageList { get; }

        ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped);
    }

    public abstract class AbstractCompletionDataProvider : ICompletionDataProvider
    {
        public abstract ImageList ImageList { get; }

        public abstract ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped);
    }

    /// <summary>An entry that inserts its text.</summary>
    public class DefaultCompletionData : ICompletionData
    {
        public DefaultCompletionData(string text, string description, int imageIndex)
        {
            Text = text;
            Description = description;
            ImageIndex = imageIndex;
        }

        public string Text { get; }

        public string Description { get; }

        public int ImageIndex { get; }

        public void InsertAction(TextArea textArea, int wordStart)
        {
            textArea.Document.Replace(wordStart, textArea.Caret.Offset - wordStart, Text);
            textArea.Caret.MoveTo(wordStart + Text.Length);
        }
    }

    /// <summary>An entry listed under the snippet's name that inserts the snippet's text.</summary>
    public class SnippetCompletionData : ICompletionData
    {
        readonly Snippet _snippet;

        public SnippetCompletionData(Snippet snippet, int imageIndex = -1)
        {
            _snippet = snippet;
            ImageIndex = imageIndex;
        }

        public string Text => _snippet.Shortcut;

        public string Description => _snippet.Description;

        public int ImageIndex { get; }

        public void InsertAction(TextArea textArea, int wordStart)
        {
            string text = _snippet.Text;
            int caret = text.IndexOf('|');
            if (caret >= 0)
                text = text.Remove(caret, 1);
            else
                caret = text.Length;
            textArea.Document.Replace(wordStart, textArea.Caret.Offset - wordStart, text);
            textArea.Caret.MoveTo(wordStart + caret);
        }
    }

    public class CompletionEventArgs : EventArgs
    {
        internal CompletionEventArgs(char key)
        {
            Key = key;
        }

        /// <summary>The character typed, or '\0' when completion was asked for (Ctrl+Space).</summary>
        public char Key { get; }
    }
}
