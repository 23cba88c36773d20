namespace EvviRex.ModelConverterX.UI
{
	/// <summary>
	/// A small modal dialog that asks for one value.
	/// </summary>
	public static class InputDialog
	{
		/// <summary>
		/// Asks for a number; on OK the value is replaced by the number entered.
		/// </summary>
		public static DialogResult ShowInputDialogNumeric(string caption, ref decimal value)
		{
			using var form = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ClientSize = new Size(220, 70), StartPosition = FormStartPosition.CenterParent };
			var number = new NumericUpDown { Location = new Point(10, 10), Width = 200, DecimalPlaces = 3, Minimum = -1000000, Maximum = 1000000, Value = value };
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(55, 40) };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(135, 40) };
			form.Controls.AddRange(new Control[] { number, ok, cancel });
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			var result = form.ShowDialog();
			if (result == DialogResult.OK)
				value = number.Value;
			return result;
		}
	}
}
