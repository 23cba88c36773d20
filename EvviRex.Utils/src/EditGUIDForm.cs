/*
 * A fixed-size dialog whose text box holds the GUID. The New button fills the box with a fresh
 * GUID, and every text change checks again whether OK may be pressed.
 */
namespace EvviRex.Utils
{
    /// <summary>
    /// Edits a GUID: type one in or make a new one. OK is enabled only while the text is a GUID.
    /// </summary>
    public class EditGUIDForm : Form
    {
        readonly TextBox txtGuid = new TextBox { Location = new Point(12, 12), Width = 300 };

        public EditGUIDForm(Guid guid)
        {
            Text = "Edit GUID";
            ClientSize = new Size(410, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            var newGuid = new Button { Text = "New", Location = new Point(320, 10) };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(240, 45) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(320, 45) };
            newGuid.Click += (sender, e) => txtGuid.Text = System.Guid.NewGuid().ToString();
            // The handler is attached before the starting text is set, so OK's enabled state is
            // already worked out for the initial value.
            txtGuid.TextChanged += (sender, e) => ok.Enabled = System.Guid.TryParse(txtGuid.Text, out _);
            txtGuid.Text = guid.ToString();
            Controls.AddRange(new Control[] { txtGuid, newGuid, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Parse throws on text that is not a GUID; OK is disabled in that case, so read this only
        /// after an OK result.
        /// </summary>
        public Guid GUID => System.Guid.Parse(txtGuid.Text);
    }
}
