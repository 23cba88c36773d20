// Stand-in for DigitalRune.Windows.TextEditor: a named piece of text offered by the completion list; the first '|' in
// the text marks where the caret goes after insertion and is not inserted itself.
namespace DigitalRune.Windows.TextEditor.Snippets
{
    public class Snippet
    {
        public Snippet(string shortcut, string text, string description = null)
        {
            Shortcut = shortcut;
            Text = text;
            Description = description;
        }

        /// <summary>Name shown in the completion list.</summary>
        public string Shortcut { get; }

        public string Text { get; }

        public string Description { get; }
    }
}
