namespace EvviRex.Object.DataModel {
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    /// <summary>
    /// Edits the packed season string (see SeasonSettings) in a modal dialog from the property grid:
    /// per season whether it is used and its first and last day of the year.
    /// </summary>
    internal class SeasonsEditor : UITypeEditor {
        /// <summary>
        /// Fixes the row order. The active, start and end arrays are indexed in step with this
        /// array.
        /// </summary>
        private static readonly Season[] Seasons = { Season.Spring, Season.Summer, Season.Fall, Season.Winter, Season.HeavyWinter };

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            IWindowsFormsEditorService service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            // Without the editor service there is no host for a dialog, so the base editor handles
            // the value.
            if (service == null) {
                return base.EditValue(context, provider, value);
            }

            SeasonSettings settings = new SeasonSettings((string)value);
            using (Form form = new Form { Text = "Seasons", FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, AutoSize = true }) {
                // With three columns, each AddRange of three controls fills exactly one row.
                TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 3, AutoSize = true, Dock = DockStyle.Fill };
                CheckBox[] active = new CheckBox[Seasons.Length];
                NumericUpDown[] start = new NumericUpDown[Seasons.Length];
                NumericUpDown[] end = new NumericUpDown[Seasons.Length];
                for (int i = 0; i < Seasons.Length; i++) {
                    active[i] = new CheckBox { Text = Seasons[i].ToString(), Checked = settings.IsActive(Seasons[i]), AutoSize = true };
                    // Days run from 1 to 365. A stored day outside that range makes setting Value
                    // throw.
                    start[i] = new NumericUpDown { Minimum = 1, Maximum = 365, Value = settings.GetStartDay(Seasons[i]) };
                    end[i] = new NumericUpDown { Minimum = 1, Maximum = 365, Value = settings.GetEndDay(Seasons[i]) };
                    table.Controls.AddRange(new Control[] { active[i], start[i], end[i] });
                }
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                // The empty label fills the first column, so OK and Cancel sit under the start and
                // end columns.
                table.Controls.AddRange(new Control[] { new Label(), ok, cancel });
                form.Controls.Add(table);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                // On Cancel the original string is returned untouched.
                if (service.ShowDialog(form) != DialogResult.OK) {
                    return value;
                }
                for (int i = 0; i < Seasons.Length; i++) {
                    settings.SetSeason(Seasons[i], active[i].Checked, (int)start[i].Value, (int)end[i].Value);
                }
            }
            return settings.GetSettingsString();
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            // Modal makes the property grid show a button that opens the dialog.
            return UITypeEditorEditStyle.Modal;
        }
    }
}
