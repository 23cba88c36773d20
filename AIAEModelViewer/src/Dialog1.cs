/*
 * Builds a fixed-size-at-start, resizable tool window holding a read-only, vertically scrolling,
 * monospaced text box above one OK button. Callers put their text into the public TextBox1 before
 * showing it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AIAEModelViewer;

/// <summary>
/// Text dialog that Form1 fills with the LOD statistics or the texture list.
/// </summary>
public class Dialog1 : Form
{
	public TextBox TextBox1;

	private Button OK_Button;

	public Dialog1()
	{
		TextBox1 = new TextBox();
		OK_Button = new Button();
		SuspendLayout();
		TextBox1.Multiline = true;
		TextBox1.ReadOnly = true;
		TextBox1.ScrollBars = ScrollBars.Vertical;
		TextBox1.Font = new Font(FontFamily.GenericMonospace, 9f);
		TextBox1.Dock = DockStyle.Fill;
		OK_Button.Text = "OK";
		OK_Button.DialogResult = DialogResult.OK;
		OK_Button.Dock = DockStyle.Bottom;
		// OK is both the accept and the cancel button, so Enter and Escape both close the dialog
		// with DialogResult.OK.
		AcceptButton = OK_Button;
		CancelButton = OK_Button;
		ClientSize = new Size(420, 360);
		Controls.Add(TextBox1);
		Controls.Add(OK_Button);
		FormBorderStyle = FormBorderStyle.SizableToolWindow;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		ResumeLayout(false);
		PerformLayout();
	}
}
