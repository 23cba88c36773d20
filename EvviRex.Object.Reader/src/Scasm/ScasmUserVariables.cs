/*
 * Builds a fixed-size dialog with one labelled text box per user variable, each prefilled with 0,
 * and OK and Cancel buttons that close it with their dialog result. After it closes, the caller
 * reads the typed texts, unparsed, through UserVariables.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EvviRex.Object.Reader.Scasm;

/// <summary>
/// Asks for the values of the SCASM user variables %6 to %9 (each starts at 0).
/// </summary>
public class ScasmUserVariables : Form
{
    /// <summary>
    /// Index i holds %(i + 6), so _boxes[0] is %6 and _boxes[3] is %9, the order UserVariables
    /// returns.
    /// </summary>
    private readonly TextBox[] _boxes = new TextBox[4];

    public ScasmUserVariables()
    {
        Text = "SCASM user variables";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        ClientSize = new Size(260, 170);
        for (var i = 0; i < 4; i++)
        {
            Controls.Add(new Label { Text = $"%{i + 6}", Location = new Point(12, 15 + 28 * i), AutoSize = true });
            _boxes[i] = new TextBox { Text = "0", Location = new Point(60, 12 + 28 * i), Width = 185 };
            Controls.Add(_boxes[i]);
        }
        var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(89, 135) };
        var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(170, 135) };
        Controls.Add(ok);
        Controls.Add(cancel);
        AcceptButton = ok;
        CancelButton = cancel;
    }

    /// <summary>
    /// The values of %6, %7, %8 and %9.
    /// </summary>
    public string[] UserVariables => [_boxes[0].Text, _boxes[1].Text, _boxes[2].Text, _boxes[3].Text];
}
