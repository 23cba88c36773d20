/*
 * Holds a library search-path string that the user edits in a modal dialog; only confirming with
 * OK replaces the stored value.
 */
using EvviRex.Utils;

namespace EvviRex.Object.Reader;

public class LibraryList(string? libraryString)
{
    private string? _libraryList = libraryString;
    public override string? ToString() { return _libraryList; }
    public void Select() { SearchPathEditorForm editForm = new() { SearchPath = _libraryList }; if (editForm.ShowDialog() == System.Windows.Forms.DialogResult.OK) _libraryList = editForm.SearchPath; }
}
