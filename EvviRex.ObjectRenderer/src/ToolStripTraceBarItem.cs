/*
 * Hosts a WinForms TrackBar so it can sit in a ToolStrip or StatusStrip. The item exposes the
 * bar's value and maximum. It re-raises the bar's ValueChanged event with the item itself as
 * sender.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace EvviRex.ObjectRenderer
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
                                      ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripTraceBarItem : ToolStripControlHost
    {
        public event EventHandler ValueChanged;
        readonly TrackBar tb;
        public ToolStripTraceBarItem() : base(new TrackBar())
        {
            // The base constructor received the TrackBar, so Control is that TrackBar and this
            // cast holds.
            tb = (TrackBar) Control;
            tb.AutoSize = false;
            tb.Height = 25;
            tb.TickStyle = TickStyle.None;
            tb.Maximum = 100;
            tb.ValueChanged += RaiseValueChanged;
        }


        void RaiseValueChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
                ValueChanged(this, e);
        }


        public void SetMaximum(double max)
        {
            // The cast truncates fractional maxima, so 99.7 becomes 99.
            tb.Maximum = (int) max;
        }


        public int Value
        {
            set => tb.Value = value;
            get => tb.Value;
        }
    }
}
