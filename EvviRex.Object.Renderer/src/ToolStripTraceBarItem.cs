/*
 * Hosts a WinForms TrackBar inside a tool strip or status strip and re-raises its value changes as
 * this item's ValueChanged event, with the item as sender.
 */
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace EvviRex.Object.Renderer;

/// <summary>
/// Track bar for display in a toolstrip.
/// </summary>
[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
public class ToolStripTraceBarItem : ToolStripControlHost
{
    public event EventHandler? ValueChanged;

    private readonly TrackBar tb;

    public ToolStripTraceBarItem()
        : base(new TrackBar())
    {
        tb = (TrackBar)Control;
        // AutoSize is turned off so the fixed 25-pixel height holds within the strip row.
        tb.AutoSize = false;
        tb.Height = 25;
        tb.TickStyle = TickStyle.None;
        // The range is 0 to 100 until SetMaximum changes it.
        tb.Maximum = 100;
        tb.ValueChanged += RaiseValueChanged;
    }

    private void RaiseValueChanged(object? sender, EventArgs e)
    {
        if (ValueChanged != null)
        {
            ValueChanged(this, e);
        }
    }

    public void SetMaximum(double max)
    {
        // The cast truncates toward zero, so a maximum of 12.9 becomes 12.
        tb.Maximum = (int)max;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Value
    { 
        get { return tb.Value; } 
        set { tb.Value = value; } 
    }
}
