/*
 * Modal options dialog with a numeric threshold, a checkbox, and a drop-down of the given material
 * names. The caller reads the three properties after ShowDialog returns OK. OK is accepted only
 * when the filter is off or a material is selected.
 */
namespace EvviRex.ModelConverterX.UI
{
	/// <summary>
	/// Options for generating platforms: how far a triangle may tilt (the least dot product of its
	/// normal with up) and, optionally, the one material whose parts get platforms.
	/// </summary>
	public class AttachedObjectAutoPlatform : Form
	{
		/// <summary>
		/// The range -1..1 is the range of a dot product of two unit vectors. The default 0.9
		/// admits normals within about 25.8 degrees of up (acos 0.9).
		/// </summary>
		private readonly NumericUpDown _normal = new() { Location = new Point(150, 10), Minimum = -1, Maximum = 1, DecimalPlaces = 2, Increment = 0.05m, Value = 0.9m };
		private readonly CheckBox _filter = new() { Text = "Only material:", Location = new Point(10, 42), AutoSize = true };
		private readonly ComboBox _material = new() { Location = new Point(150, 40), Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };

		public AttachedObjectAutoPlatform(List<string> materialNames)
		{
			Text = "Automatic platforms";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(340, 110);
			_material.Items.AddRange(materialNames.ToArray());
			if (_material.Items.Count > 0)
				_material.SelectedIndex = 0;
			var ok = new Button { Text = "OK", Location = new Point(170, 75) };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(255, 75) };
			// The OK button has no DialogResult of its own, so the form stays open until this
			// handler sets one. The early return after the warning keeps the dialog up.
			ok.Click += (s, e) =>
			{
				if (FilterMaterial && _material.SelectedItem == null)
				{
					MessageBox.Show("Please select a material", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				DialogResult = DialogResult.OK;
			};
			Controls.AddRange(new Control[] { new Label { Text = "Minimum normal upwards:", Location = new Point(10, 13), AutoSize = true }, _normal, _filter, _material, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public double NormalUpwards => (double)_normal.Value;
		public bool FilterMaterial => _filter.Checked;
		/// <summary>
		/// Gives an empty string when nothing is selected, for example when the material list was
		/// empty.
		/// </summary>
		public string MaterialName => _material.SelectedItem as string ?? string.Empty;
	}
}
