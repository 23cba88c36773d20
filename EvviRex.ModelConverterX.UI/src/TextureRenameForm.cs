namespace EvviRex.ModelConverterX.UI
{
	/// <summary>
	/// Asks what to find in texture names and what to replace it with; OK needs a text to find.
	/// </summary>
	public class TextureRenameForm : Form
	{
		private readonly TextBox _find = new() { Location = new Point(110, 10), Width = 200 };
		private readonly TextBox _replace = new() { Location = new Point(110, 40), Width = 200 };

		public TextureRenameForm()
		{
			Text = "Rename textures";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(320, 105);
			// There is no DialogResult here, so the click handler can refuse an empty find text
			// and keep the dialog open.
			var ok = new Button { Text = "OK", Location = new Point(150, 72) };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, 72) };
			ok.Click += (s, e) =>
			{
				// Only an empty find text is refused. Whitespace is accepted and the text is not
				// trimmed, and the replacement may be empty.
				if (FindText.Length == 0)
				{
					MessageBox.Show("Please enter the text to find", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				DialogResult = DialogResult.OK;
			};
			Controls.AddRange(new Control[] { new Label { Text = "Find:", Location = new Point(10, 13) }, _find,
				new Label { Text = "Replace with:", Location = new Point(10, 43) }, _replace, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public string FindText => _find.Text;
		public string ReplaceWithText => _replace.Text;
	}
}
