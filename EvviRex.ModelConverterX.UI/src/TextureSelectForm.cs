using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.ModelConverterX.UI
{
	/// <summary>
	/// Picks textures of a model from a checked list; the given ones start checked.
	/// </summary>
	public class TextureSelectForm : Form
	{
		/// <summary>
		/// Filled first so the list's row order matches the model's texture order; SelectedTextures
		/// keeps that order.
		/// </summary>
		private readonly CheckedListBox _list = new() { Dock = DockStyle.Fill, CheckOnClick = true };

		public TextureSelectForm(ObjectModel objectModel, List<string> selected, ITextureCache textureCache)
		{
			Text = "Select textures";
			ClientSize = new Size(350, 300);
			foreach (string texture in objectModel.TextureList)
				_list.Items.Add(texture, selected != null && selected.Contains(texture));
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			buttons.Controls.AddRange(new Control[] { cancel, ok });
			// The filled list is added before the bottom panel, so the panel takes its strip first
			// and the list gets the rest.
			Controls.Add(_list);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Builds a new list on each call.
		/// </summary>
		public List<string> SelectedTextures => _list.CheckedItems.Cast<string>().ToList();
	}
}
