/*
 * The form keeps a list of BGL library files, and a scan reads each one, gathers the texture names
 * its models use, and lists those found neither in the library's own texture folder nor in the
 * main texture folder. libraryPaths maps each displayed name to its full path, and the list box
 * holds the same names, so the selected item's text doubles as the dictionary key. UpdateEnabled
 * locks the toolbar while a scan runs and re-enables buttons after list or selection changes. The
 * saved report writes out whatever the tree holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EvviRex.Utils;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;
namespace EvviRex.ModelConverterX.UI
{
	public partial class MissingTextureFinder : FormMemory
	{
		// fields
		private readonly Dictionary<string, string> libraryPaths;
		/// <summary>
		/// Starts as the preferred FS version's folder plus "\texture"; every scan searches it as
		/// well as each library's own texture folder.
		/// </summary>
		private string mainTextureFolder;
		private readonly ITextureSearcher _textureSearcher;
		private readonly IAllObjectReader _allReader;

		private ToolStripCheckBox chkOnlyMissing;
		public MissingTextureFinder(ITextureSearcher textureSearcher, IAllObjectReader allReader)
		{
			_textureSearcher = textureSearcher;
			_allReader = allReader;
			InitializeComponent();

			libraryPaths = new Dictionary<string, string>();
			mainTextureFolder = FsUtilsSettingsWrapper.GetFsFolder(FsUtilsSettingsWrapper.PreferredFsVersion) + "\\texture";

			UpdateEnabled(false);
		}

		/// <summary>
		/// With scanning true every button is disabled; otherwise Remove needs a selected library
		/// and Scan needs at least one listed library.
		/// </summary>
		public void UpdateEnabled(bool scanning = false)
		{
			if (scanning)
			{
				this.tlstiAddLibrary.Enabled = false;
				this.tlstiRemoveLibrary.Enabled = false;
				this.tlstiMainTexture.Enabled = false;
				this.tlstiSaveReport.Enabled = false;
				this.tlstiScan.Enabled = false;
			}
			else
			{
				this.tlstiAddLibrary.Enabled = true;
				this.tlstiMainTexture.Enabled = true;
				this.tlstiSaveReport.Enabled = true;
				this.tlstiRemoveLibrary.Enabled = (this.lstLibraries.SelectedIndex != -1);
				this.tlstiScan.Enabled = (this.lstLibraries.Items.Count > 0);
			}

			return;
		}

		public void AddLibrary(string filename)
		{
			string name = Path.GetFileName(filename);
			// Keys are file names without folders. A file already listed is not added again; another
			// library with a file name already listed is listed by its full path.
			if (this.libraryPaths.ContainsValue(filename)) { return; }
			if (this.libraryPaths.ContainsKey(name)) { name = filename; }
			this.libraryPaths.Add(name, filename);
			this.lstLibraries.Items.Add(name);

			return;
		}

		private void tlstiAddLibrary_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlgOpen = new OpenFileDialog();
			dlgOpen.Filter = "BGL file (*.bgl)|*.bgl";
			dlgOpen.FilterIndex = 0;
			dlgOpen.Title = "Select library BGL file";
			dlgOpen.Multiselect = true;

			if (dlgOpen.ShowDialog() == DialogResult.OK)
			{
				string[] filenames = dlgOpen.FileNames;
				foreach (string filename in filenames) { AddLibrary(filename); }
				UpdateEnabled(false);
			}

			return;
		}

		private void tlstiRemoveLibrary_Click(object sender, System.EventArgs e)
		{
			int idx = this.lstLibraries.SelectedIndex;
			// The item text equals the key that AddLibrary stored, so dictionary and list box stay
			// in step.
			string name = this.lstLibraries.SelectedItem.ToString();
			this.libraryPaths.Remove(name);
			this.lstLibraries.Items.RemoveAt(idx);

			return;
		}

		private void tlstiScan_Click(object sender, System.EventArgs e)
		{
			UpdateEnabled(true);
			// Processes pending messages so the disabled buttons repaint before the scan, which
			// runs on the UI thread.
			Application.DoEvents();

			this.tvwTextures.Nodes.Clear();
			foreach (KeyValuePair<string, string> kvp in this.libraryPaths)
			{
				bool anyMissing = false;
				TreeNode libraryNode = new TreeNode(kvp.Key);

				// The folder is a sibling of the library's own folder, for example
				// C:\A\scenery\lib.bgl gives C:\A\texture.
				string textureFolder = Path.GetDirectoryName(Path.GetDirectoryName(kvp.Value)) + "\\texture";
				var scenery = this._allReader.ReadObject(kvp.Value) as Scenery;
				if (scenery == null || scenery.ObjectModelList.Count == 0)
				{
					libraryNode.Nodes.Add(new TreeNode("No objects in this library"));
				}
				else
				{
					List<string> textures = new List<string>();
					foreach (ObjectModel model in scenery.ObjectModelList)
					{
						foreach (string texture in model.TextureList)
						{
							// Names are lowercased before the duplicate check, so "Wall.bmp" and
							// "wall.bmp" count once; the sort then fixes the listing order.
							if (!textures.Contains(texture.ToLower())) { textures.Add(texture.ToLower()); }
						}
					}
					textures.Sort();

					foreach (string texture in textures)
					{
						string textureFileName = _textureSearcher.FindTexture(texture, textureFolder + "\\dummy.bmp", "", true);
						string otherFileName = _textureSearcher.FindTexture(texture, mainTextureFolder + "\\dummy.bmp", "", true);
						// A texture counts as missing only when neither folder yields a file.
						if (textureFileName == null && otherFileName == null)
						{
							libraryNode.Nodes.Add(texture);
							anyMissing = true;
						}
					}

					// A library with nothing missing gets a placeholder child, but while "Only
					// show missing" is checked it is left out of the tree altogether.
					if (libraryNode.Nodes.Count == 0) { libraryNode.Nodes.Add(new TreeNode("No missing textures for this library")); }

					if (!this.chkOnlyMissing.Checked || anyMissing)
					{
						this.tvwTextures.Nodes.Add(libraryNode);
					}
				}
			}
			this.tvwTextures.ExpandAll();
			UpdateEnabled(false);

			return;
		}

		private void tlstiMainTexture_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dlgOpen = new FolderBrowserDialog();
			dlgOpen.SelectedPath = this.mainTextureFolder;
			dlgOpen.ShowNewFolderButton = false;

			if (dlgOpen.ShowDialog() == DialogResult.OK)
			{
				// The new folder is used from the next scan on; the current tree is not refreshed.
				mainTextureFolder = dlgOpen.SelectedPath;
			}
			return;
		}

		private void tlstiSaveReport_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlgSave = new SaveFileDialog();
			dlgSave.Filter = "Text file (*.txt)|*.txt";
			dlgSave.FilterIndex = 0;

			if (dlgSave.ShowDialog() == DialogResult.OK)
			{
				// Opened with append false, so an existing file is overwritten; every tree node,
				// placeholders included, is written under the same heading.
				StreamWriter sw = new StreamWriter(dlgSave.FileName, false);

				foreach (TreeNode libraryNode in tvwTextures.Nodes)
				{
					sw.WriteLine("Missing textures for library: " + libraryNode.Text);

					foreach (TreeNode textureNode in libraryNode.Nodes)
					{
						sw.WriteLine("  " + textureNode.Text);
					}
				}

				sw.Close();
			}

			return;
		}

		private void lstLibraries_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateEnabled(false);
		}
	}
}
