/*
 * Clicking a DropDownTreeNode overlays that node's ComboBox on the node as a child control and
 * opens its list. Picking a value, closing the list or turning the mouse wheel copies the combo
 * text into the node, hides the combo and detaches it. _currentNode links the click to the later
 * hide.
 */
using System.Windows.Forms;

namespace EvviRex.Utils
{
    public class DropDownTreeView : TreeView
    {        
        private DropDownTreeNode _currentNode;

        public DropDownTreeView()
        {
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            DropDownTreeNode node = e.Node as DropDownTreeNode;
            if(node != null)
            {
                _currentNode = node;            
                Controls.Add(_currentNode.ComboBox);
                // The combo sits one pixel left and two pixels up from the node, and is 25 pixels
                // wider than it.
                _currentNode.ComboBox.SetBounds(_currentNode.Bounds.X - 1, _currentNode.Bounds.Y - 2, _currentNode.Bounds.Width + 25, _currentNode.Bounds.Height);
                _currentNode.ComboBox.SelectedValueChanged += new System.EventHandler(ComboBox_SelectedValueChanged);
                _currentNode.ComboBox.DropDownClosed += new System.EventHandler(ComboBox_DropDownClosed);                
                _currentNode.ComboBox.Show();
                _currentNode.ComboBox.DroppedDown = true;
            }

            base.OnNodeMouseClick(e);
        }

        void ComboBox_SelectedValueChanged(object sender, System.EventArgs e)
        {
            HideComboBox();
        }

        void ComboBox_DropDownClosed(object sender, System.EventArgs e)
        {
            HideComboBox();
        }

        /// <summary>
        /// The combo is a fixed child control, so wheel scrolling would leave it behind the moving
        /// nodes; it is hidden before the scroll.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {            
            HideComboBox();

            base.OnMouseWheel(e);
        }

        private void HideComboBox()
        {            
            if(_currentNode != null)
            {
                // Removing freshly created delegates works because delegate equality compares
                // target and method.
                _currentNode.ComboBox.SelectedValueChanged -= new System.EventHandler(ComboBox_SelectedValueChanged);
                _currentNode.ComboBox.DropDownClosed -= new System.EventHandler(ComboBox_DropDownClosed);
                _currentNode.Text = _currentNode.ComboBox.Text;
                _currentNode.ComboBox.Hide();
                _currentNode.ComboBox.DroppedDown = false;

                Controls.Remove(_currentNode.ComboBox);

                // Clearing the node makes later hide calls, such as wheel scrolls with nothing
                // open, do nothing.
                _currentNode = null;
            }
        }
    }
}
