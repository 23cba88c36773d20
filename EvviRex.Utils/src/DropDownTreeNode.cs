namespace EvviRex.Utils
{
    /// <summary>
    /// A tree node whose text is picked from a drop-down list (shown by DropDownTreeView on click).
    /// </summary>
    public class DropDownTreeNode : TreeNode
    {
        public DropDownTreeNode(string text) : base(text)
        {
        }

        public ComboBox ComboBox { get; } = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
    }
}
