/*
 * Wraps a CheckBox in a ToolStripControlHost so it can sit on a ToolStrip, exposing its Checked
 * state and passing its CheckedChanged and Click events on from the host item.
 */
using System.Windows.Forms.Design;

namespace EvviRex.Utils
{
    /// <summary>
    /// A CheckBox on a ToolStrip.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public class ToolStripCheckBox : ToolStripControlHost
    {
        public ToolStripCheckBox() : base(new CheckBox { BackColor = Color.Transparent })
        {
            // Re-raised with this as sender, so handlers get the ToolStrip item rather than the
            // inner CheckBox.
            CheckBoxControl.CheckedChanged += (sender, e) => CheckedChanged?.Invoke(this, e);
            CheckBoxControl.Click += (sender, e) => OnClick(e); // Mono's ToolStripControlHost does not forward the hosted control's Click
        }

        public CheckBox CheckBoxControl => (CheckBox)Control;

        public bool Checked
        {
            get => CheckBoxControl.Checked;
            set => CheckBoxControl.Checked = value;
        }

        public event EventHandler CheckedChanged;
    }
}
