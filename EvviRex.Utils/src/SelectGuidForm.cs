/*
 * Builds a dialog with a two-column list of names and GUIDs plus OK and Cancel buttons. The caller
 * reads Guid after the dialog closes with OK, and setting Guid beforehand selects the matching
 * rows.
 */
namespace EvviRex.Utils
{
    /// <summary>
    /// Lets the user pick one GUID (or several, when multiSelect) from a GUID to name list. Guid
    /// holds the picked GUIDs joined by ';' and preselects them when set before showing.
    /// </summary>
    public class SelectGuidForm : Form
    {
        /// <summary>
        /// With HideSelection off, the picked rows stay highlighted while the list lacks focus.
        /// </summary>
        readonly ListView lstGuids = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };

        public SelectGuidForm(Dictionary<string, string> guids, bool multiSelect)
        {
            Text = multiSelect ? "Select GUIDs" : "Select GUID";
            ClientSize = new Size(520, 400);
            StartPosition = FormStartPosition.CenterParent;
            lstGuids.MultiSelect = multiSelect;
            lstGuids.Columns.Add("Name", 220);
            lstGuids.Columns.Add("GUID", 280);
            foreach (var entry in guids)
            {
                // The first column shows the dictionary value and the second its key, and Tag
                // keeps the key, which Guid reads.
                lstGuids.Items.Add(new ListViewItem(new[] { entry.Value, entry.Key }) { Tag = entry.Key });
            }
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.AddRange(new Control[] { ok, cancel });
            // Setting DialogResult closes the modal dialog, so a double click acts like OK.
            lstGuids.DoubleClick += (sender, e) => { DialogResult = DialogResult.OK; };
            Controls.Add(lstGuids);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Guid
        {
            // Joins the Tag keys of the selected rows with ';', so no selection gives an empty
            // string.
            get => string.Join(";", lstGuids.SelectedItems.Cast<ListViewItem>().Select(item => (string)item.Tag));
            set
            {
                var wanted = (value ?? "").Split(';');
                foreach (ListViewItem item in lstGuids.Items)
                {
                    // Matching ignores case, and every row not listed is deselected, so the setter
                    // replaces any earlier selection.
                    item.Selected = wanted.Contains((string)item.Tag, StringComparer.OrdinalIgnoreCase);
                }
            }
        }
    }
}
