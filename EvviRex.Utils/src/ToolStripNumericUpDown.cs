/*
 * Hosts a NumericUpDown as a ToolStrip item and passes its Value and ValueChanged through, so
 * owners need not reach the inner control.
 */
using System.Windows.Forms.Design;

namespace EvviRex.Utils
{
    /// <summary>
    /// A NumericUpDown on a ToolStrip.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public class ToolStripNumericUpDown : ToolStripControlHost
    {
        public ToolStripNumericUpDown() : base(new NumericUpDown())
        {
            // The event is raised again with this item as the sender rather than the inner
            // control.
            NumericUpDownControl.ValueChanged += (sender, e) => ValueChanged?.Invoke(this, e);
        }

        public NumericUpDown NumericUpDownControl => (NumericUpDown)Control;

        public decimal Value
        {
            get => NumericUpDownControl.Value;
            set => NumericUpDownControl.Value = value;
        }

        public event EventHandler ValueChanged;
    }
}
