// Stand-in for DigitalRune.Windows.TextEditor: the completion names of the library's older layout (namespace .Completion),
// which the older scenery editor's providers (EvviRex.scenProc) use; thin subclasses of the GUI.Completion and Snippets types.
namespace DigitalRune.Windows.TextEditor.Completion
{
    public abstract class AbstractCompletionDataProvider : GUI.Completion.AbstractCompletionDataProvider
    {
    }

    public class DefaultCompletionData : GUI.Completion.DefaultCompletionData
    {
        public DefaultCompletionData(string text, string description, int imageIndex) : base(text, description, imageIndex)
        {
        }
    }

    public class SnippetCompletionData : GUI.Completion.SnippetCompletionData
    {
        public SnippetCompletionData(Snippets.Snippet snippet, int imageIndex = -1) : base(snippet, imageIndex)
        {
        }
    }

    public class Snippet : Snippets.Snippet
    {
        public Snippet(string shortcut, string text, string description = null) : base(shortcut, text, description)
        {
        }
    }
}
