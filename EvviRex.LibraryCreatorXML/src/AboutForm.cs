/*
 * Builds a fixed-border, centred box with the product name in bold, the assembly version below it,
 * and an OK button that both Enter and Escape trigger.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvviRex.LibraryCreatorXML
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Text = "About " + Application.ProductName;
            ClientSize = new Size(300, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            var lblName = new Label { Text = Application.ProductName, Font = new Font(Font, FontStyle.Bold), Location = new Point(12, 12), AutoSize = true };
            // The version comes from the assembly of the runtime type via GetType(), so a subclass
            // in another assembly shows that assembly's version.
            var lblVersion = new Label { Name = "lblVersion", Text = "Version " + GetType().Assembly.GetName().Version, Location = new Point(12, 40), AutoSize = true };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(213, 75) };
            Controls.AddRange(new Control[] { lblName, lblVersion, ok });
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
