namespace EvviRex.Utils;

/// <summary>
/// It has no actual function; its only purpose is an easy method for selecting FolderSelectDialog unlike OpenFileDialog.
/// </summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
public class FolderSelectDialogAttribute : Attribute
{
}
