using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Texture.Object;
using EvviRex.Texture.Reader;
using EvviRex.Texture.Writer;
using EvviRex.Utils;
using System.Drawing.Drawing2D;

namespace EvviRex.ModelConverterX.UI
{
	/// <summary>
	/// UI for texture converter
	/// </summary>
	public class TextureConverterForm : FormMemory
	{
		private ITextureImage _tex;
		private string _lastFile;
		private readonly bool _viewOnlyMode;
		private List<MaterialConverterProfile> _materialProfiles;

		private System.Windows.Forms.ToolStripButton cmdImportChannel;
		private System.Windows.Forms.ToolStripButton cmdExportChannel;
		private System.Windows.Forms.ToolStripButton cmdInvertChannel;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripComboBox cmbMip;
		private System.Windows.Forms.ToolStripLabel lblMip;
		private System.Windows.Forms.ToolStripLabel lblMaterialConverterArrow;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStrip toolStrip2;
		private System.Windows.Forms.ToolStripButton cmdConvert;
		private System.Windows.Forms.ToolStripButton cmdLoad;
		private System.Windows.Forms.ToolStripButton cmdSave;
		private System.Windows.Forms.ToolStripComboBox cmbFormats;
		private System.Windows.Forms.ToolStripComboBox cmbTextureType;
		private System.Windows.Forms.ToolStripComboBox cmbFromProfile;
		private System.Windows.Forms.ToolStripComboBox cmbToProfile;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton cmdAlpha;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripComboBox cmbSize;
		private System.Windows.Forms.ToolStripButton cmdResize;
		private System.Windows.Forms.ToolStripTextBox txtWidth;
		private System.Windows.Forms.ToolStripTextBox txtHeight;
		private System.Windows.Forms.ToolStripButton cmdVerticalFlip;
		private System.Windows.Forms.ToolStripButton cmdHorizontalFlip;
		private System.Windows.Forms.ToolStripButton cmdRotateClockwise;
		private System.Windows.Forms.ToolStripButton cmdRotateCounterClockwise;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripButton cmdRGB;
		private System.Windows.Forms.ToolStripButton cmdR;
		private System.Windows.Forms.ToolStripButton cmdG;
		private System.Windows.Forms.ToolStripButton cmdB;
		private System.Windows.Forms.ToolStripButton cmdA;
		private PictureBoxWithInterpolationMode pictureBox1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextureConverterForm"/> class.
		/// </summary>
		public TextureConverterForm()
		{
			InitializeComponent();
			// Must follow InitializeComponent, which sets the picture box to Default
			// interpolation. Nearest-neighbour keeps single texels sharp when a small texture or a
			// deep mip is zoomed up.
			pictureBox1.InterpolationMode = InterpolationMode.NearestNeighbor;
			FillFormats();
			// Must run before SetTexture. Selecting the first texture type here fills the
			// from-profile list, and that in turn fills the to-profile list.
			InitMaterialConvert();
			SetTexture();
			UpdateEnabled();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TextureConverterForm"/> class.
		/// </summary>
		/// <param name="textureImage">Texture to show in the view only mode.</param>
		public TextureConverterForm(ITextureImage textureImage)
		{
			InitializeComponent();
			_tex = textureImage;
			// Set only in this constructor. SetTexture then leaves every editing control disabled,
			// so the passed texture is shown but never changed here.
			_viewOnlyMode = true;
			cmdLoad.Enabled = false;
			// InitMaterialConvert is not called in view-only mode, so the profile lists stay empty
			// and cmdConvert_Click returns at its null check.
			FillFormats();
			SetTexture();
			UpdateEnabled();
		}

		/// <summary>
		/// Fills the <see cref="TextureFormatWrite"/> enum to the combo box.
		/// </summary>
		private void FillFormats()
		{
			cmbFormats.ComboBox.DataSource = Enum.GetValues<TextureFormatWrite>();
			cmbFormats.SelectedItem = TextureSettingsWrapper.DefaultType;
		}

		/// <summary>
		/// Initializes the material convert profile lists.
		/// </summary>
		private void InitMaterialConvert()
		{
			// Must be filled before SelectedIndex is set below. That assignment raises
			// CmbTextureTypeOnSelectedIndexChanged, which iterates _materialProfiles.
			_materialProfiles = MaterialConverterProfile.GetProfiles("");
			cmbTextureType.Items.Add(TextureType.Diffuse);
			cmbTextureType.Items.Add(TextureType.Normal);
			cmbTextureType.SelectedIndex = 0;
		}

		/// <summary>
		/// Gets the texture image.
		/// </summary>
		/// <returns></returns>
		private ITextureImage GetTextureImage()
		{
			// cmbMip only ever holds the ints added in SetTexture, so this unboxing cast matches
			// the item type.
			var mipImage = _tex.GetMipImage((int)cmbMip.SelectedItem);
			// The click handlers keep at most one of RGB, R, G, B and A checked, so the order of
			// these tests only matters if that rule is broken. With RGB checked, none match and
			// the full image is returned.
			if (cmdA.Checked)
			{
				return mipImage.AlphaChannel;
			}

			if (cmdR.Checked)
			{
				return mipImage.RedChannel;
			}
			if (cmdG.Checked)
			{
				return mipImage.GreenChannel;
			}
			if (cmdB.Checked)
			{
				return mipImage.BlueChannel;
			}

			return mipImage;
		}

		/// <summary>
		/// Sets the texture image.
		/// </summary>
		private void SetTextureImage() => pictureBox1.Image = GetTextureImage().Image;

		/// <summary>
		/// Sets mip imaps to the display.
		/// </summary>
		private void SetTexture()
		{
			// Every editing control is switched off first and turned back on only when a texture
			// exists and the form is not view-only. With no texture, the form shows just the bare
			// title.
			cmdSave.Enabled = false;
			cmdAlpha.Enabled = false;
			cmdResize.Enabled = false;
			cmdVerticalFlip.Enabled = false;
			cmdHorizontalFlip.Enabled = false;
			cmdRotateClockwise.Enabled = false;
			cmdRotateCounterClockwise.Enabled = false;
			// Both lists are rebuilt from the current _tex, because a resize, rotate or convert
			// changes the size and may change the mip count.
			cmbSize.Items.Clear();
			cmbMip.Items.Clear();
			cmbFormats.Enabled = false;
			cmbSize.Enabled = false;
			Text = "Texture Converter";
			if (_tex != null)
			{
				for (var i = 0; i < _tex.NumberOfMips; i++)
					cmbMip.Items.Add(i);

				// This raises cmbMip_SelectedIndexChanged, which already draws mip 0. The explicit
				// call below draws it again. After any edit, the view goes back to mip 0.
				cmbMip.SelectedIndex = 0;
				SetTextureImage();
				pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
				pictureBox1.Show();

				if (_viewOnlyMode == false)
				{
					cmdSave.Enabled = true;
					cmdAlpha.Enabled = true;
					cmdResize.Enabled = true;
					cmdVerticalFlip.Enabled = true;
					cmdHorizontalFlip.Enabled = true;
					cmdRotateClockwise.Enabled = true;
					cmdRotateCounterClockwise.Enabled = true;
					cmbFormats.Enabled = true;
					cmbSize.Enabled = true;
					// The five entries must stay in the same order as the cases in
					// cmbSize_SelectedIndexChanged. For example, from 512x256 the list would run
					// two steps smaller, one step smaller, the current size, one step bigger, two
					// steps bigger, as TextureSize computes them.
					var ts = new TextureSize(_tex);
					cmbSize.Items.Add(ts.GetSmallerPowerOfTwo().GetSmallerPowerOfTwo().ToString());
					cmbSize.Items.Add(ts.GetSmallerPowerOfTwo().ToString());
					cmbSize.Items.Add(ts.ToString());
					cmbSize.Items.Add(ts.GetBiggerPowerOfTwo().ToString());
					cmbSize.Items.Add(ts.GetBiggerPowerOfTwo().GetBiggerPowerOfTwo().ToString());
					// Index 2 is the current size. Setting it raises cmbSize_SelectedIndexChanged,
					// which writes the current width and height into the text boxes.
					cmbSize.SelectedIndex = 2;
				}

				Text = $"Texture Converter - {Path.GetFileName(_tex.Path)} - {_tex.Width}x{_tex.Height} - {_tex.Path}";
			}
		}

		/// <summary>
		/// Handles the Click event of the cmdConvert control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdConvert_Click(object sender, EventArgs e)
		{
			// The lists can be empty when no profile has the chosen texture type, or when no other
			// profile differs from the source.
			if (cmbFromProfile.SelectedItem == null || cmbToProfile.SelectedItem == null || cmbTextureType.SelectedItem == null) return;

			var converter = new MaterialConverter(null, null, "")
			{
				FromProfile = cmbFromProfile.SelectedItem.ToString(),
				ToProfile = cmbToProfile.SelectedItem.ToString()
			};

			// The converter returns a new image that replaces _tex. SetTexture then rebuilds the
			// mip and size lists for it.
			_tex = converter.ConvertTextureImage(_tex, (TextureType)cmbTextureType.SelectedItem);
			SetTexture();
		}

		/// <summary>
		/// Handles the Click event of the cmdLoad control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdLoad_Click(object sender, EventArgs e)
		{
			using var dlgSave = new OpenFileDialog
			{
				Title = @"Select texture file to load"
			};

			if (_lastFile != null)
				dlgSave.InitialDirectory = Path.GetDirectoryName(_lastFile);

			if (dlgSave.ShowDialog() == DialogResult.OK)
			{
				OpenTexture(dlgSave.FileName);
			}
		}

		/// <summary>
		/// Opens the texture and puts it to the display.
		/// </summary>
		/// <param name="filename">The filename of the texture.</param>
		private void OpenTexture(string filename)
		{
			// Remembered as the starting folder for later open dialogs and as the base for the
			// default save and export file names.
			_lastFile = filename;
			// Hidden until SetTexture shows it again, so no stale image stays visible while the
			// new file is read.
			pictureBox1.Hide();
			var tr = new AllTextureReader();
			_tex = tr.Read(filename);
			SetTexture();
			UpdateEnabled();
		}

		/// <summary>
		/// Handles the Click event of the cmdSave control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdSave_Click(object sender, EventArgs e)
		{
			var writer = new AllTextureWriter();
			using var dlgSave = new SaveFileDialog
			{
				Title = "Select file to save",
				FileName = cmbFormats.SelectedItem.ToString() == "DXTBMP" ? Path.ChangeExtension(_lastFile, ".bmp") : Path.ChangeExtension(_lastFile, "." + cmbFormats.SelectedItem.ToString().ToLower())
			};

			if (dlgSave.ShowDialog() == DialogResult.OK)
			{
				// The whole texture is written, whichever mip level or channel is currently on
				// screen.
				writer.Write(_tex, dlgSave.FileName, (TextureFormatWrite)cmbFormats.SelectedItem, TextureOrigin.Default);
			}
		}

		/// <summary>
		/// Handles the Click event of the button1 control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void button1_Click_1(object sender, EventArgs e)
		{
			using var d = new ColorDialog();
			if (d.ShowDialog() == DialogResult.OK)
			{
				// The result is not assigned back to _tex. SetTexture redraws from the same object
				// after the call.
				_tex.SetTransparent(d.Color.R, d.Color.G, d.Color.B);
				SetTexture();
			}
		}

		/// <summary>
		/// Handles the Click event of the cmdResize control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdResize_Click(object sender, EventArgs e)
		{
			// Both values come from the text boxes. They are filled by the size list or by typed
			// digits, and the KeyPress handlers let only digits through.
			_tex = _tex.Resize(Convert.ToInt32(txtWidth.Text), Convert.ToInt32(txtHeight.Text));
			SetTexture();
		}

		/// <summary>
		/// Handles the Click event of the cmdVerticalFlip control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdVerticalFlip_Click(object sender, EventArgs e)
		{
			_tex = _tex.VerticalFlip();
			SetTexture();
		}

		/// <summary>
		/// Handles the Click event of the cmdHorizontalFlip control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdHorizontalFlip_Click(object sender, EventArgs e)
		{
			_tex = _tex.HorizontalFlip();
			SetTexture();
		}

		/// <summary>
		/// Handles the Click event of the cmdRotateClockwise control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdRotateClockwise_Click(object sender, EventArgs e)
		{
			_tex = _tex.RotateClockwise();
			SetTexture();
		}

		/// <summary>
		/// Handles the Click event of the cmdRotateCounterClockwise control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdRotateCounterClockwise_Click(object sender, EventArgs e)
		{
			_tex = _tex.RotateCounterClockwise();
			SetTexture();
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the cmbSize control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmbSize_SelectedIndexChanged(object sender, EventArgs e)
		{
			var ts = new TextureSize(_tex);
			TextureSize ts2;
			// The indices match the entry order built in SetTexture. Any index above 3 is treated
			// as the largest option.
			switch (cmbSize.SelectedIndex)
			{
				case 0:
					ts2 = ts.GetSmallerPowerOfTwo().GetSmallerPowerOfTwo();
					break;
				case 1:
					ts2 = ts.GetSmallerPowerOfTwo();
					break;
				case 2:
					ts2 = ts;
					break;
				case 3:
					ts2 = ts.GetBiggerPowerOfTwo();
					break;
				default:
					ts2 = ts.GetBiggerPowerOfTwo().GetBiggerPowerOfTwo();
					break;
			}
			txtWidth.Text = ts2.Width.ToString();
			txtHeight.Text = ts2.Height.ToString();
		}

		/// <summary>
		/// Handles the DragDrop event of the TextureConverter control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
		private void TextureConverter_DragDrop(object sender, DragEventArgs e)
		{
			// Only the first dropped file is opened, and any others are ignored.
			var files = (Array)e.Data.GetData(DataFormats.FileDrop);

			if (files.Length > 0)
			{
				OpenTexture(files.GetValue(0).ToString());
			}
		}

		/// <summary>
		/// Handles the DragEnter event of the TextureConverter control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
		private void TextureConverter_DragEnter(object sender, DragEventArgs e)
		{
			// Without the Copy effect, the DragDrop event is not raised for the drop.
			e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
		}

		/// <summary>
		/// Handles the Click event of the cmdRGB control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdRGB_Click(object sender, EventArgs e)
		{
			cmdRGB.Checked = true;
			cmdR.Checked = false;
			cmdG.Checked = false;
			cmdB.Checked = false;
			cmdA.Checked = false;
			// Channel tools are updated before SetTexture. SetTexture then redraws the chosen
			// channel and resets the view to mip 0.
			UpdateEnabled();
			SetTexture();
		}

		/// <summary>
		/// Handles the Click event of the cmdA control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdA_Click(object sender, EventArgs e)
		{
			cmdRGB.Checked = false;
			cmdR.Checked = false;
			cmdG.Checked = false;
			cmdB.Checked = false;
			cmdA.Checked = true;
			UpdateEnabled();
			SetTexture();
		}

		/// <summary>
		/// Handles the Click event of the cmdB control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdB_Click(object sender, EventArgs e)
		{
			cmdRGB.Checked = false;
			cmdR.Checked = false;
			cmdG.Checked = false;
			cmdB.Checked = true;
			cmdA.Checked = false;
			UpdateEnabled();
			SetTexture();
		}

		/// <summary>
		/// Handles the Click event of the cmdG control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdG_Click(object sender, EventArgs e)
		{
			cmdRGB.Checked = false;
			cmdR.Checked = false;
			cmdG.Checked = true;
			cmdB.Checked = false;
			cmdA.Checked = false;
			UpdateEnabled();
			SetTexture();
		}

		/// <summary>
		/// Handles the Click event of the cmdR control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdR_Click(object sender, EventArgs e)
		{
			cmdRGB.Checked = false;
			cmdR.Checked = true;
			cmdG.Checked = false;
			cmdB.Checked = false;
			cmdA.Checked = false;
			UpdateEnabled();
			SetTexture();
		}

		/// <summary>
		/// Updates the enabled status of the buttons.
		/// </summary>
		private void UpdateEnabled()
		{
			// Invert, export and import all act on a single channel, so they are off while the
			// combined RGB view is selected or no texture is loaded. Invert and import change the
			// texture, so they also stay off in view-only mode.
			cmdInvertChannel.Enabled = cmdRGB.Checked == false && _tex != null && _viewOnlyMode == false;
			cmdExportChannel.Enabled = cmdRGB.Checked == false && _tex != null;
			cmdImportChannel.Enabled = cmdRGB.Checked == false && _tex != null && _viewOnlyMode == false;
		}

		/// <summary>
		/// Handles the KeyPress event of the txtWidth control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="KeyPressEventArgs"/> instance containing the event data.</param>
		private void txtWidth_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only digit characters are accepted, so a sign, space or decimal separator cannot be
			// typed.
			if (!char.IsDigit(e.KeyChar))
				e.Handled = true;
		}

		/// <summary>
		/// Handles the KeyPress event of the txtHeight control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="KeyPressEventArgs"/> instance containing the event data.</param>
		private void txtHeight_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (!char.IsDigit(e.KeyChar))
				e.Handled = true;
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the cmbMip control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmbMip_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetTextureImage();
		}

		/// <summary>
		/// Handles the Click event of the cmdInvertChannel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdInvertChannel_Click(object sender, EventArgs e)
		{
			// Reached only while R, G, B or A is checked, because UpdateEnabled disables this
			// button in RGB view.
			var channel = GetActiveChannel();
			_tex.InvertChannel(channel);
			SetTexture();
		}

		/// <summary>
		/// Gets the active texture image channel.
		/// </summary>
		/// <returns></returns>
		private TextureChannel GetActiveChannel()
		{
			// Alpha is the fallback. That is only correct while A is the checked button, which
			// UpdateEnabled ensures for the channel tools.
			if (cmdR.Checked) return TextureChannel.R;
			if (cmdG.Checked) return TextureChannel.G;
			if (cmdB.Checked) return TextureChannel.B;

			return TextureChannel.A;
		}

		/// <summary>
		/// Handles the Click event of the cmdExportChannel control.
		/// Export a channel with a save with a channel name into it.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdExportChannel_Click(object sender, EventArgs e)
		{
			using var dlgSave = new SaveFileDialog
			{
				Title = "Select file to save channel to",
				FileName = Path.ChangeExtension(_lastFile ?? _tex.Path, ".bmp")?.Replace(".bmp", "_" + GetActiveChannel() + ".bmp")
			};

			if (dlgSave.ShowDialog() == DialogResult.OK)
			{
				// Exports what is on screen: the selected mip level of the active channel.
				var img = GetTextureImage();
				var writer = new AllTextureWriter();
				writer.Write(img, dlgSave.FileName, TextureFormatWrite.BMP, TextureOrigin.Default);
			}
		}

		/// <summary>
		/// Handles the Click event of the cmdImportChannel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void cmdImportChannel_Click(object sender, EventArgs e)
		{
			using var dlgSave = new OpenFileDialog
			{
				Title = "Select texture file to load channel from"
			};

			if (_lastFile != null)
				dlgSave.InitialDirectory = Path.GetDirectoryName(_lastFile);

			if (dlgSave.ShowDialog() == DialogResult.OK)
			{
				var tr = new AllTextureReader();
				var mergedTexture = tr.Read(dlgSave.FileName);
				// The red channel of the chosen file is always the source, whichever channel it is
				// copied into. A greyscale image therefore carries its values over directly.
				_tex.SetChannel(GetActiveChannel(), mergedTexture.GetChannelBytes(TextureChannel.R), false);
				SetTexture();
			}
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the CmbTextureTypeOnSelectedIndexChanged control.
		/// </summary>
		private void CmbTextureTypeOnSelectedIndexChanged(object sender, EventArgs e)
		{
			// Cleared before the null check, so an empty type selection also leaves the
			// from-profile list empty.
			cmbFromProfile.Items.Clear();
			if (cmbTextureType.SelectedItem == null) return;

			foreach (var item in _materialProfiles)
			{
				if (item.ContainsTextureType((TextureType)cmbTextureType.SelectedItem))
				{
					cmbFromProfile.Items.Add(item);
				}
			}

			// Selecting the first entry raises CmbFromProfileOnSelectedIndexChanged, which
			// rebuilds the target list.
			if (cmbFromProfile.Items.Count > 0)
				cmbFromProfile.SelectedIndex = 0;
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the CmbFromProfileOnSelectedIndexChanged control.
		/// </summary>
		private void CmbFromProfileOnSelectedIndexChanged(object sender, EventArgs e)
		{
			// Cleared first, so targets from a previous source profile never remain.
			cmbToProfile.Items.Clear();
			if (cmbTextureType.SelectedItem == null || cmbFromProfile.SelectedItem == null) return;

			var tex = (TextureType)cmbTextureType.SelectedItem;
			var fromProfile = cmbFromProfile.SelectedItem as MaterialConverterProfile;
			foreach (var item in _materialProfiles)
			{
				// A target must support the texture type, have a different name, and store
				// different texture content for that type than the source. Otherwise the
				// conversion would not change the image.
				if (item.ContainsTextureType(tex) && item.Name != fromProfile?.Name && !item.TextureContentIsTheSame(fromProfile, tex, null))
				{
					cmbToProfile.Items.Add(item);
				}
			}

			if (cmbToProfile.Items.Count > 0)
				cmbToProfile.SelectedIndex = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components holds designer-created resources. It can be null when the designer added
			// none.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(TextureConverterForm));
			toolStrip1 = new System.Windows.Forms.ToolStrip();
			toolStrip2 = new System.Windows.Forms.ToolStrip();
			cmdConvert = new System.Windows.Forms.ToolStripButton();
			cmdLoad = new System.Windows.Forms.ToolStripButton();
			cmdSave = new System.Windows.Forms.ToolStripButton();
			cmbFormats = new System.Windows.Forms.ToolStripComboBox();
			cmbTextureType = new System.Windows.Forms.ToolStripComboBox();
			cmbFromProfile = new System.Windows.Forms.ToolStripComboBox();
			cmbToProfile = new System.Windows.Forms.ToolStripComboBox();
			toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			cmdAlpha = new System.Windows.Forms.ToolStripButton();
			toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			cmbSize = new System.Windows.Forms.ToolStripComboBox();
			cmdResize = new System.Windows.Forms.ToolStripButton();
			txtWidth = new System.Windows.Forms.ToolStripTextBox();
			txtHeight = new System.Windows.Forms.ToolStripTextBox();
			cmdVerticalFlip = new System.Windows.Forms.ToolStripButton();
			cmdHorizontalFlip = new System.Windows.Forms.ToolStripButton();
			cmdRotateClockwise = new System.Windows.Forms.ToolStripButton();
			cmdRotateCounterClockwise = new System.Windows.Forms.ToolStripButton();
			toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			cmdRGB = new System.Windows.Forms.ToolStripButton();
			cmdR = new System.Windows.Forms.ToolStripButton();
			cmdG = new System.Windows.Forms.ToolStripButton();
			cmdB = new System.Windows.Forms.ToolStripButton();
			cmdA = new System.Windows.Forms.ToolStripButton();
			toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			lblMip = new System.Windows.Forms.ToolStripLabel();
			lblMaterialConverterArrow = new System.Windows.Forms.ToolStripLabel();
			cmbMip = new System.Windows.Forms.ToolStripComboBox();
			toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			cmdInvertChannel = new System.Windows.Forms.ToolStripButton();
			cmdExportChannel = new System.Windows.Forms.ToolStripButton();
			cmdImportChannel = new System.Windows.Forms.ToolStripButton();
			pictureBox1 = new PictureBoxWithInterpolationMode();
			toolStrip1.SuspendLayout();
			toolStrip2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
			SuspendLayout();
			// 
			// toolStrip1
			// 
			toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				cmdLoad, cmdSave, cmbFormats, toolStripSeparator1, cmdAlpha, toolStripSeparator2, cmbSize, cmdResize, txtWidth, txtHeight,
				cmdVerticalFlip, cmdHorizontalFlip, cmdRotateCounterClockwise, cmdRotateClockwise, toolStripSeparator3, cmdRGB, cmdR, cmdG, cmdB, cmdA,
				toolStripSeparator4, lblMip, cmbMip, toolStripSeparator5, toolStripLabel1, cmdInvertChannel, cmdExportChannel, cmdImportChannel
			});
			toolStrip1.Location = new System.Drawing.Point(0, 0);
			toolStrip1.Name = "toolStrip1";
			toolStrip1.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
			toolStrip1.Size = new System.Drawing.Size(853, 25);
			toolStrip1.TabIndex = 5;
			toolStrip1.Text = "toolStrip1";
			// 
			// toolStrip2
			// 
			toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				cmdConvert, cmbTextureType, toolStripSeparator6, cmbFromProfile, lblMaterialConverterArrow, cmbToProfile
			});
			toolStrip2.Location = new System.Drawing.Point(0, 0);
			toolStrip2.Name = "toolStrip2";
			toolStrip2.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
			toolStrip2.Size = new System.Drawing.Size(853, 25);
			toolStrip2.TabIndex = 5;
			toolStrip2.Text = "toolStrip2";
			// 
			// cmdConvert
			// 
			cmdConvert.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			cmdConvert.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdConvert.Name = "cmdConvert";
			cmdConvert.Size = new System.Drawing.Size(23, 22);
			cmdConvert.Text = "Convert";
			cmdConvert.Click += cmdConvert_Click;
			// 
			// cmdLoad
			// 
			cmdLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdLoad.Image = (System.Drawing.Image)resources.GetObject("cmdLoad.Image");
			cmdLoad.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdLoad.Name = "cmdLoad";
			cmdLoad.Size = new System.Drawing.Size(23, 22);
			cmdLoad.Text = "Load";
			cmdLoad.Click += cmdLoad_Click;
			// 
			// cmdSave
			// 
			cmdSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdSave.Image = (System.Drawing.Image)resources.GetObject("cmdSave.Image");
			cmdSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdSave.Name = "cmdSave";
			cmdSave.Size = new System.Drawing.Size(23, 22);
			cmdSave.Text = "Save";
			cmdSave.Click += cmdSave_Click;
			// 
			// cmbFormats
			// 
			cmbFormats.Name = "cmbFormats";
			cmbFormats.Size = new System.Drawing.Size(86, 25);
			// 
			// cmbTextureType
			// 
			cmbTextureType.Name = "cmbTextureType";
			cmbTextureType.Size = new System.Drawing.Size(120, 25);
			cmbTextureType.SelectedIndexChanged += CmbTextureTypeOnSelectedIndexChanged;
			// 
			// cmbFromProfile
			// 
			cmbFromProfile.Name = "cmbFromProfile";
			cmbFromProfile.Size = new System.Drawing.Size(86, 25);
			cmbFromProfile.SelectedIndexChanged += CmbFromProfileOnSelectedIndexChanged;
			// 
			// cmbToProfile
			// 
			cmbToProfile.Name = "cmbToProfile";
			cmbToProfile.Size = new System.Drawing.Size(86, 25);
			// 
			// toolStripSeparator1
			// 
			toolStripSeparator1.Name = "toolStripSeparator1";
			toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// cmdAlpha
			// 
			cmdAlpha.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdAlpha.Image = (System.Drawing.Image)resources.GetObject("cmdAlpha.Image");
			cmdAlpha.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdAlpha.Name = "cmdAlpha";
			cmdAlpha.Size = new System.Drawing.Size(23, 22);
			cmdAlpha.Text = "Set transparent colour";
			cmdAlpha.Click += button1_Click_1;
			// 
			// toolStripSeparator2
			// 
			toolStripSeparator2.Name = "toolStripSeparator2";
			toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// cmbSize
			// 
			cmbSize.Name = "cmbSize";
			cmbSize.Size = new System.Drawing.Size(93, 25);
			cmbSize.SelectedIndexChanged += cmbSize_SelectedIndexChanged;
			// 
			// cmdResize
			// 
			cmdResize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdResize.Image = (System.Drawing.Image)resources.GetObject("cmdResize.Image");
			cmdResize.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdResize.Name = "cmdResize";
			cmdResize.Size = new System.Drawing.Size(23, 22);
			cmdResize.Text = "Resize image";
			cmdResize.Click += cmdResize_Click;
			// 
			// txtWidth
			// 
			txtWidth.Font = new System.Drawing.Font("Segoe UI", 9F);
			txtWidth.Name = "txtWidth";
			txtWidth.Size = new System.Drawing.Size(58, 25);
			txtWidth.KeyPress += txtWidth_KeyPress;
			// 
			// txtHeight
			// 
			txtHeight.Font = new System.Drawing.Font("Segoe UI", 9F);
			txtHeight.Name = "txtHeight";
			txtHeight.Size = new System.Drawing.Size(58, 25);
			txtHeight.KeyPress += txtHeight_KeyPress;
			// 
			// cmdVerticalFlip
			// 
			cmdVerticalFlip.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdVerticalFlip.Image = (System.Drawing.Image)resources.GetObject("cmdFlipVertical.Image");
			cmdVerticalFlip.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdVerticalFlip.Name = "cmdVerticalFlip";
			cmdVerticalFlip.Size = new System.Drawing.Size(23, 22);
			cmdVerticalFlip.Text = "Vertical flip";
			cmdVerticalFlip.Click += cmdVerticalFlip_Click;
			// 
			// cmdHorizontalFlip
			// 
			cmdHorizontalFlip.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdHorizontalFlip.Image = (System.Drawing.Image)resources.GetObject("cmdFlipHorizontal.Image");
			cmdHorizontalFlip.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdHorizontalFlip.Name = "cmdHorizontalFlip";
			cmdHorizontalFlip.Size = new System.Drawing.Size(23, 22);
			cmdHorizontalFlip.Text = "Horizontal flip";
			cmdHorizontalFlip.Click += cmdHorizontalFlip_Click;
			// 
			// cmdRotateClockwise
			// 
			cmdRotateClockwise.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdRotateClockwise.Image = (System.Drawing.Image)resources.GetObject("cmdRotateClockwise.Image");
			cmdRotateClockwise.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdRotateClockwise.Name = "cmdRotateClockwise";
			cmdRotateClockwise.Size = new System.Drawing.Size(23, 22);
			cmdRotateClockwise.Text = "Rotate clockwise";
			cmdRotateClockwise.Click += cmdRotateClockwise_Click;
			// 
			// cmdRotateCounterClockwise
			// 
			cmdRotateCounterClockwise.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdRotateCounterClockwise.Image = (System.Drawing.Image)resources.GetObject("cmdRotateCounterClockwise.Image");
			cmdRotateCounterClockwise.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdRotateCounterClockwise.Name = "cmdRotataeCounterClockwise";
			cmdRotateCounterClockwise.Size = new System.Drawing.Size(23, 22);
			cmdRotateCounterClockwise.Text = "Rotate counter clockwise";
			cmdRotateCounterClockwise.Click += cmdRotateCounterClockwise_Click;
			// 
			// toolStripSeparator3
			// 
			toolStripSeparator3.Name = "toolStripSeparator3";
			toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			// 
			// cmdRGB
			// 
			cmdRGB.Checked = true;
			cmdRGB.CheckState = System.Windows.Forms.CheckState.Checked;
			cmdRGB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdRGB.Image = (System.Drawing.Image)resources.GetObject("cmdRGB.Image");
			cmdRGB.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdRGB.Name = "cmdRGB";
			cmdRGB.Size = new System.Drawing.Size(23, 22);
			cmdRGB.Text = "RGB channel";
			cmdRGB.Click += cmdRGB_Click;
			// 
			// cmdR
			// 
			cmdR.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdR.Image = (System.Drawing.Image)resources.GetObject("cmdR.Image");
			cmdR.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdR.Name = "cmdR";
			cmdR.Size = new System.Drawing.Size(23, 22);
			cmdR.Text = "Red channel";
			cmdR.Click += cmdR_Click;
			// 
			// cmdG
			// 
			cmdG.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdG.Image = (System.Drawing.Image)resources.GetObject("cmdG.Image");
			cmdG.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdG.Name = "cmdG";
			cmdG.Size = new System.Drawing.Size(23, 22);
			cmdG.Text = "Green channel";
			cmdG.Click += cmdG_Click;
			// 
			// cmdB
			// 
			cmdB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdB.Image = (System.Drawing.Image)resources.GetObject("cmdB.Image");
			cmdB.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdB.Name = "cmdB";
			cmdB.Size = new System.Drawing.Size(23, 22);
			cmdB.Text = "Blue channel";
			cmdB.Click += cmdB_Click;
			// 
			// cmdA
			// 
			cmdA.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdA.Image = (System.Drawing.Image)resources.GetObject("cmdA.Image");
			cmdA.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdA.Name = "cmdA";
			cmdA.Size = new System.Drawing.Size(23, 22);
			cmdA.Text = "Alpha channel";
			cmdA.Click += cmdA_Click;
			// 
			// toolStripSeparator4
			// 
			toolStripSeparator4.Name = "toolStripSeparator4";
			toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
			// 
			// lblMip
			// 
			lblMip.Name = "lblMip";
			lblMip.Size = new System.Drawing.Size(58, 22);
			lblMip.Text = "Mip level:";
			// 
			// cmbMip
			// 
			cmbMip.Name = "cmbMip";
			cmbMip.Size = new System.Drawing.Size(75, 25);
			cmbMip.SelectedIndexChanged += cmbMip_SelectedIndexChanged;
			// 
			// toolStripSeparator5
			// 
			toolStripSeparator5.Name = "toolStripSeparator5";
			toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripSeparator6
			// 
			toolStripSeparator6.Name = "toolStripSeparator6";
			toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
			// 
			// lblMaterialConverterArrow
			// 
			lblMaterialConverterArrow.Name = "lblMaterialConverterArrow";
			lblMaterialConverterArrow.Size = new System.Drawing.Size(20, 22);
			lblMaterialConverterArrow.Text = "->";
			// 
			// toolStripLabel1
			// 
			toolStripLabel1.Name = "toolStripLabel1";
			toolStripLabel1.Size = new System.Drawing.Size(51, 22);
			toolStripLabel1.Text = "Channel";
			// 
			// cmdInvertChannel
			// 
			cmdInvertChannel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdInvertChannel.Image = (System.Drawing.Image)resources.GetObject("cmdInvertChannel.Image");
			cmdInvertChannel.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdInvertChannel.Name = "cmdInvertChannel";
			cmdInvertChannel.Size = new System.Drawing.Size(23, 22);
			cmdInvertChannel.Text = "Invert channel";
			cmdInvertChannel.Click += cmdInvertChannel_Click;
			// 
			// cmdExportChannel
			// 
			cmdExportChannel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdExportChannel.Image = (System.Drawing.Image)resources.GetObject("cmdExportChannel.Image");
			cmdExportChannel.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdExportChannel.Name = "cmdExportChannel";
			cmdExportChannel.Size = new System.Drawing.Size(23, 22);
			cmdExportChannel.Text = "Export channel";
			cmdExportChannel.Click += cmdExportChannel_Click;
			// 
			// cmdImportChannel
			// 
			cmdImportChannel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			cmdImportChannel.Image = (System.Drawing.Image)resources.GetObject("cmdImportChannel.Image");
			cmdImportChannel.ImageTransparentColor = System.Drawing.Color.Magenta;
			cmdImportChannel.Name = "cmdImportChannel";
			cmdImportChannel.Size = new System.Drawing.Size(23, 22);
			cmdImportChannel.Text = "Import channel";
			cmdImportChannel.Click += cmdImportChannel_Click;
			// 
			// pictureBox1
			// 
			pictureBox1.BackColor = System.Drawing.SystemColors.Control;
			pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			pictureBox1.InterpolationMode = InterpolationMode.Default;
			pictureBox1.Location = new System.Drawing.Point(0, 25);
			pictureBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new System.Drawing.Size(853, 601);
			pictureBox1.TabIndex = 6;
			pictureBox1.TabStop = false;
			// 
			// TextureConverterForm
			// 
			AllowDrop = true;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			ClientSize = new System.Drawing.Size(853, 626);
			Controls.Add(pictureBox1);
			Controls.Add(toolStrip2);
			Controls.Add(toolStrip1);
			Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			Name = "TextureConverter";
			Text = "Texture Converter";
			DragDrop += TextureConverter_DragDrop;
			DragEnter += TextureConverter_DragEnter;
			toolStrip1.ResumeLayout(false);
			toolStrip1.PerformLayout();
			toolStrip2.ResumeLayout(false);
			toolStrip2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
