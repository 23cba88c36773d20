/*
 * Runs the main window of a tool that builds object libraries from MDL model files: a library is
 * opened from XML or started empty, models are added, removed or replaced, and it is then saved or
 * exported as listings. The current library lives in _activeScenery, and every edit changes its
 * ObjectReferenceList and then calls PopulateTree and UpdateFormEnabled to redraw the tree and
 * toolbar from it. Each root node of the tree stands for the list entry at the same index, so
 * handlers turn the selected node into a list index through EnsureParentSelected. Settings keep
 * the last library, last model and recent files between runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using EvviRex.LibraryCreatorXML.Properties;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader;
using EvviRex.Object.Reader.Mdl_Bgl;
using EvviRex.Object.Writer;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.LibraryCreatorXML
{
	public class MainForm : FormMemory
	{
		/// <summary>
		/// Null until New or Open is used; while null, UpdateFormEnabled leaves only New and Open
		/// usable, and DragEnter refuses drops.
		/// </summary>
		private Scenery _activeScenery;
		private readonly ObjectReaderFactory _objectReaderFactory;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripContentPanel ContentPael;
		private System.Windows.Forms.TreeView tvwMDL;
		private System.Windows.Forms.ToolStripContainer toolStripContainer2;
		private System.Windows.Forms.ToolStripPanel BottomToolStripPanel;
		private System.Windows.Forms.ToolStripPanel TopToolStripPanel;
		private System.Windows.Forms.ToolStripPanel RightToolStripPanel;
		private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
		private System.Windows.Forms.ToolStripContentPanel ContentPanel;
		private System.Windows.Forms.ContextMenuStrip mnuContextObject;
		private System.Windows.Forms.ToolStripMenuItem mnuCopyClip;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tlstiNew;
        private System.Windows.Forms.ToolStripSplitButton tlstiOpen;
        private System.Windows.Forms.ToolStripButton tlstiSave;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSplitButton tlistTools;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem mnuToolsGUIDList;
        private System.Windows.Forms.ToolStripMenuItem mnuToolsSBuilder;
        private System.Windows.Forms.ToolStripMenuItem createSBuilderXObjectListToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton tlstiAddMDL;
        private System.Windows.Forms.ToolStripButton tlstiRemoveMDL;
        private System.Windows.Forms.ToolStripButton tlstiReplaceMDL;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblVersion;
        private System.Windows.Forms.ToolStripMenuItem createUsedTexturesListingToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem openInModelConverterXToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editGUIDToolStripMenuItem;

		public MainForm()
		{
			InitializeComponent();

			// Used only by LoadLibraryXml to get the XML reader.
			_objectReaderFactory = new ObjectReaderFactory(null, null);

			// Runs with no library loaded, so the editing and saving buttons start disabled.
			this.UpdateFormEnabled();
		}

		/// <summary>
		/// Stores the file as last opened and as most recent before reading it, so it is listed in
		/// the settings even if Read throws.
		/// </summary>
		private void LoadLibraryXml(string filename)
		{
			LibraryCreatorXMLSettings.Default.LastOpenedFile = filename;
			LibraryCreatorXMLSettings.Default.RecentFiles = LastOpenedFiles.SetRecentlyUsedFile(filename, LibraryCreatorXMLSettings.Default.RecentFiles);

			XmlReader reader = _objectReaderFactory.CreateReader(ObjectReaderType.XmlReader) as XmlReader;
			reader.ReadModelDataAsReference = true;
			// Replaces the whole library; the tree is rebuilt from scratch afterwards.
			_activeScenery = reader.Read(filename, null);
			this.PopulateTree();

			this.UpdateFormEnabled();
		}

		/// <summary>
		/// Rebuilds every node from the list in list order, which keeps root node Index equal to
		/// the list index that Remove, Replace, Edit and Copy rely on.
		/// </summary>
		private void PopulateTree()
		{
			this.tvwMDL.Nodes.Clear();
			foreach (ObjectReference reference in this._activeScenery.ObjectReferenceList)
			{
				Guid guid = reference.GUID;
				string name = Path.GetFileNameWithoutExtension(reference.Path);
				bool modelFound = false;

				// Statistics are present only when the model was read; then its own GUID and name
				// win over the stored ones, otherwise the name falls back to the file name and the
				// node is drawn red.
				if (reference.Statistics != null)
				{
					guid = reference.Statistics.Guid;
					name = reference.Statistics.Name;
					modelFound = true;
				}

				// FS2004 libraries show the GUID converted by GuidConverter.FSXtoFS2004; all other
				// versions show the standard Guid string.
				if (_activeScenery.Version == FsVersion.FS2004)
				{
					AddTreeNode(Path.GetFileNameWithoutExtension(reference.Path), GuidConverter.FSXtoFS2004(guid), reference.Path, name, modelFound);
				}
				else
				{
					AddTreeNode(Path.GetFileNameWithoutExtension(reference.Path), guid.ToString(), reference.Path, name, modelFound);
				}
			}

			if (this.tvwMDL.Nodes.Count > 0)
			{
				this.tvwMDL.Nodes[0].Expand();
				this.tvwMDL.Nodes[0].Collapse();
			}
		}

		/// <summary>
		/// Recomputes the toolbar state, the title and the version label from _activeScenery and
		/// the tree selection; called after every change.
		/// </summary>
		private void UpdateFormEnabled()
		{
			if (this._activeScenery == null)
			{
				this.tlstiAddMDL.Enabled = false;
				this.tlstiRemoveMDL.Enabled = false;
				this.tlstiReplaceMDL.Enabled = false;

				this.tlstiSave.Enabled = false;
				this.tlistTools.Enabled = false;

				this.Text = "Library Creator XML";
			}
			else
			{

				// Remove and Replace need a selected node because they index the list with it.
				if (tvwMDL.SelectedNode == null)
				{
					this.tlstiRemoveMDL.Enabled = false;
					this.tlstiReplaceMDL.Enabled = false;
				}
				else
				{
					this.tlstiRemoveMDL.Enabled = true;
					this.tlstiReplaceMDL.Enabled = true;
				}

				this.tlstiSave.Enabled = true;
				this.tlstiAddMDL.Enabled = true;
				this.tlistTools.Enabled = true;

				this.Text = "Library Creator XML - " + Path.GetFileNameWithoutExtension(this._activeScenery.Path);
			}

			// Any version not matched below, including Error for a new or emptied library, clears
			// the label.
			if (_activeScenery != null && _activeScenery.Version == FsVersion.FSX)
			{
				lblVersion.Text = "FSX";
			}
			else if (_activeScenery != null && _activeScenery.Version == FsVersion.FS2004)
			{
				lblVersion.Text = "FS2004";
			}
			else if (_activeScenery != null && _activeScenery.Version == FsVersion.P3Dv2)
			{
				lblVersion.Text = "P3D v2";
			}
			else if (_activeScenery != null && _activeScenery.Version == FsVersion.P3Dv4)
			{
				lblVersion.Text = "P3D v4";
			}
			else if (_activeScenery != null && _activeScenery.Version == FsVersion.P3Dv4_4)
			{
				lblVersion.Text = "P3D v4.4";
			}
			else
			{
				lblVersion.Text = "";
			}
		}

		/// <summary>
		/// Adds each chosen file in turn, so a file that fails the checks only skips itself and the
		/// rest are still added.
		/// </summary>
		private void cmdAdd_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog f = new OpenFileDialog())
			{
				f.Title = @"Select MDL objects to add to library";
				f.Filter = @"MDL file (*.mdl)|*.mdl|All files (*.*)|*.*";
				f.FilterIndex = 0;
				f.Multiselect = true;

				// Opens the dialog at the folder and name of the last model added or used as a
				// replacement.
				if (LibraryCreatorXMLSettings.Default.LastOpenedObject != string.Empty)
				{
					f.InitialDirectory = Path.GetDirectoryName(LibraryCreatorXMLSettings.Default.LastOpenedObject);
					f.FileName = Path.GetFileName(LibraryCreatorXMLSettings.Default.LastOpenedObject);
				}

				if (f.ShowDialog() == DialogResult.OK)
				{
					foreach (string filename in f.FileNames)
					{
						AddMdl(filename);
					}

					this.UpdateFormEnabled();
				}
			}
		}

		/// <summary>
		/// Shows a warning and returns false for an unreadable model or a version clash; expects
		/// objRef.Statistics to be set, as CreateObjectReference does.
		/// </summary>
		private bool CheckValidMdl(ObjectReference objRef)
		{
			if (objRef.Statistics.Version == FsVersion.Error)
			{
				MessageBox.Show(objRef.Path + " is not a valid MDL file", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			else if (this._activeScenery.Version == FsVersion.FS2004 && _activeScenery.Version != objRef.Statistics.Version ||
				((int)this._activeScenery.Version) >= (int)FsVersion.FSX && objRef.Statistics.Version == FsVersion.FS2004)
			{
				MessageBox.Show(objRef.Path + " is made for a different version of FS than the other objects in your library, you can not mix MDL files for FSX and FS2004 in the same library", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Reads the model's statistics and copies its GUID into the reference, so GUID and
		/// Statistics.Guid start equal.
		/// </summary>
		private static ObjectReference CreateObjectReference(string filename)
		{
			MdlStatsReader reader = new MdlStatsReader();
			ObjectReference objRef = new ObjectReference
			{
				Path = filename,
				Statistics = reader.GetStatistics(filename)
			};

			// FS2004 models get a new random GUID on every call, so adding the same FS2004 file
			// twice would yield two different GUIDs.
			if (objRef.Statistics.Version == FsVersion.FS2004)
			{
				objRef.Statistics.Guid = Guid.NewGuid();
			}

			objRef.GUID = objRef.Statistics.Guid;

			return objRef;
		}

		/// <summary>
		/// Only a valid model whose path is not yet in the list is added; a refused file leaves the
		/// list, tree and settings unchanged.
		/// </summary>
		private void AddMdl(string filename)
		{
			ObjectReference objRef = CreateObjectReference(filename);

			if (CheckValidMdl(objRef) && ObjectNotInLibrary(objRef))
			{
				_activeScenery.AddItem(objRef);

				// The library version only moves up: adding a model whose version compares higher
				// raises it, a lower one leaves it as it is.
				if (objRef.Statistics.Version > _activeScenery.Version)
				{
					_activeScenery.Version = objRef.Statistics.Version;
				}

				PopulateTree();

				LibraryCreatorXMLSettings.Default.LastOpenedObject = filename;
			}
		}

		/// <summary>
		/// Duplicates are found by exact path string comparison, so two different spellings of the
		/// same file both count as new.
		/// </summary>
		private bool ObjectNotInLibrary(ObjectReference modRef)
		{
			return this._activeScenery.ObjectReferenceList.All(mdlRef => mdlRef.Path != modRef.Path);
		}

		/// <summary>
		/// Builds one root node with Name, GUID and Path children; all four share the object
		/// context menu, so a right-click on any of them offers the same actions.
		/// </summary>
		private void AddTreeNode(string text, string guid, string path, string name, bool modelFound)
		{
			TreeNode node = new TreeNode(text);
			node.ContextMenuStrip = this.mnuContextObject;
			TreeNode guidnode = new TreeNode("GUID: " + guid);
			guidnode.ContextMenuStrip = this.mnuContextObject;
			TreeNode pathnode = new TreeNode("Path: " + path);
			pathnode.ContextMenuStrip = this.mnuContextObject;
			TreeNode namenode = new TreeNode("Name: " + name);
			namenode.ContextMenuStrip = this.mnuContextObject;

			node.Nodes.Add(namenode);
			node.Nodes.Add(guidnode);
			node.Nodes.Add(pathnode);

			// Red marks an entry whose model statistics were not read.
			if (!modelFound)
			{
				node.ForeColor = System.Drawing.Color.Red;
				guidnode.ForeColor = System.Drawing.Color.Red;
				namenode.ForeColor = System.Drawing.Color.Red;
				pathnode.ForeColor = System.Drawing.Color.Red;
			}

			this.tvwMDL.Nodes.Add(node);
		}

		private void mnuFileOpen_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog f = new OpenFileDialog())
			{
				f.Title = @"Select XML library source to open";
				f.Filter = @"XML file (*.xml)|*.xml|All files (*.*)|*.*";
				f.FilterIndex = 0;

				if (LibraryCreatorXMLSettings.Default.LastOpenedFile != string.Empty)
				{
					f.InitialDirectory = Path.GetDirectoryName(LibraryCreatorXMLSettings.Default.LastOpenedFile);
					f.FileName = Path.GetFileName(LibraryCreatorXMLSettings.Default.LastOpenedFile);
				}

				if (f.ShowDialog() == DialogResult.OK)
				{
					LoadLibraryXml(f.FileName);
				}
			}
		}

		private void tvwMDL_AfterSelect(object sender, TreeViewEventArgs e)
		{
			this.UpdateFormEnabled();
		}

		/// <summary>
		/// Removes the list entry whose index matches the selected root node.
		/// </summary>
		private void cmdRemove_Click(object sender, EventArgs e)
		{
			this.EnsureParentSelected();

			this._activeScenery.RemoveItem(this._activeScenery.ObjectReferenceList[this.tvwMDL.SelectedNode.Index]);
			this.PopulateTree();
			this.UpdateFormEnabled();

			// Once the last model is gone the version is reset to Error, so the next model added
			// is checked as if the library were new.
			if (_activeScenery.ObjectReferenceList.Count == 0)
			{
				_activeScenery.Version = FsVersion.Error;
			}
		}

		/// <summary>
		/// Starts an empty library named "unnamed" with version Error, which enables editing and
		/// saving.
		/// </summary>
		private void mnuFileNew_Click(object sender, EventArgs e)
		{
			this._activeScenery = new Scenery();
			this._activeScenery.Version = FsVersion.Error;
			this._activeScenery.Path = "unnamed";
			this.PopulateTree();
			this.UpdateFormEnabled();
		}

		private void mnuFileSave_Click(object sender, EventArgs e)
		{
			using (SaveForm f = new SaveForm(this._activeScenery))
			{
				f.ShowDialog();
			}
		}

		/// <summary>
		/// The chosen file goes through the same checks as Add in ReplaceMdl; a file already in the
		/// list, the selected one included, is refused.
		/// </summary>
		private void cmdReplace_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog f = new OpenFileDialog())
			{
				f.Title = @"Select replacement MDL file";
				f.Filter = @"MDL file (*.mdl)|*.mdl|All files (*.*)|*.*";
				f.FilterIndex = 0;

				if (LibraryCreatorXMLSettings.Default.LastOpenedObject != string.Empty)
				{
					f.InitialDirectory = Path.GetDirectoryName(LibraryCreatorXMLSettings.Default.LastOpenedObject);
					f.FileName = Path.GetFileName(LibraryCreatorXMLSettings.Default.LastOpenedObject);
				}

				if (f.ShowDialog() == DialogResult.OK)
				{
					ReplaceMdl(f.FileName);
				}
			}
		}

		/// <summary>
		/// Moves a selection on a Name, GUID or Path child up to its root node so that
		/// SelectedNode.Index is a list index; needs a selected node.
		/// </summary>
		private void EnsureParentSelected()
		{
			if (this.tvwMDL.SelectedNode.Parent != null)
			{
				this.tvwMDL.SelectedNode = this.tvwMDL.SelectedNode.Parent;
			}
		}

		/// <summary>
		/// Selection is fixed only after the new model passes the checks, so a refused file leaves
		/// the selection as it was.
		/// </summary>
		private void ReplaceMdl(string filename)
		{
			ObjectReference objRef = CreateObjectReference(filename);

			if (CheckValidMdl(objRef) && ObjectNotInLibrary(objRef))
			{
				this.EnsureParentSelected();

				// In an FS2004 library the replacement keeps the old entry's GUID in both places
				// instead of the random one CreateObjectReference gave it.
				if (_activeScenery.Version == FsVersion.FS2004)
				{
					ObjectReference oldObjRef = this._activeScenery.ObjectReferenceList[this.tvwMDL.SelectedNode.Index];
					objRef.GUID = oldObjRef.GUID;
					objRef.Statistics.Guid = oldObjRef.GUID;
				}

				this._activeScenery.ReplaceItem(this._activeScenery.ObjectReferenceList[this.tvwMDL.SelectedNode.Index], objRef);
				this.PopulateTree();
				this.UpdateFormEnabled();

				LibraryCreatorXMLSettings.Default.LastOpenedObject = filename;
			}
		}

		/// <summary>
		/// Writes the SBuilder listing in FS2004 form; the SBuilderX item below writes the same
		/// listing in FSX form.
		/// </summary>
		private void mnuToolsSBuilder_Click(object sender, EventArgs e)
		{
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Title = @"Save SBuilder object file";
                sfd.Filter = @"Applications (*.txt)|*.txt|All files (*.*)|*.*";
                sfd.FilterIndex = 0;
                // Suggests the library's file name with a .txt extension.
                sfd.FileName = Path.ChangeExtension(LibraryCreatorXMLSettings.Default.LastOpenedFile, ".txt");

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    SBuilderListing sbl = new SBuilderListing(_activeScenery);
                    sbl.Create(sfd.FileName, FsVersion.FS2004);
                }
            }
		}

		/// <summary>
		/// Any exception while reading the dropped list or adding a file is swallowed, so files
		/// added before it stay in the library and the rest are skipped.
		/// </summary>
		private void tvwMDL_DragDrop(object sender, DragEventArgs e)
		{
			try
			{
				foreach (object obj in (Array)e.Data.GetData(DataFormats.FileDrop))
				{
					AddMdl(obj.ToString());
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// Drops are accepted only for file lists and only while a library is open, which keeps
		/// AddMdl from running against a null library.
		/// </summary>
		private void tvwMDL_DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop) && this._activeScenery != null)
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void mnuCopyClip_Click(object sender, EventArgs e)
		{
			if (this.tvwMDL.SelectedNode == null)
			{
				return;
			}

			this.EnsureParentSelected();

			ObjectReference modRef = _activeScenery.ObjectReferenceList[tvwMDL.SelectedNode.Index];

			// The format follows the model's own version, or the library's when the model was not
			// read. It matches the tree for FS2004.
			if ((modRef.Statistics != null ? modRef.Statistics.Version : _activeScenery.Version) == FsVersion.FS2004)
			{
				Clipboard.SetDataObject(GuidConverter.FSXtoFS2004(modRef.GUID));
			}
			else
			{
				Clipboard.SetDataObject(modRef.GUID.ToString());
			}
		}

		/// <summary>
		/// Selects the node on any mouse button, so a right-click makes the context menu act on the
		/// clicked node.
		/// </summary>
		private void tvwMDL_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			this.tvwMDL.SelectedNode = e.Node;
		}

		private void mnuToolsGUIDList_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
				sfd.Title = @"Save GUID list";
				sfd.Filter = @"Text file (*.txt)|*.txt|All files (*.*)|*.*";
				sfd.FilterIndex = 0;
				sfd.FileName = Path.ChangeExtension(LibraryCreatorXMLSettings.Default.LastOpenedFile, ".txt");

				if (sfd.ShowDialog() == DialogResult.OK)
				{
					GuidListing lst = new GuidListing(_activeScenery);
					lst.Create(sfd.FileName);
				}
			}
		}

		private void createSBuilderXObjectListToolStripMenuItem_Click(object sender, EventArgs e)
		{
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Title = @"Save SBuilderX object file";
                sfd.Filter = @"Applications (*.txt)|*.txt|All files (*.*)|*.*";
                sfd.FilterIndex = 0;
                sfd.FileName = Path.ChangeExtension(LibraryCreatorXMLSettings.Default.LastOpenedFile, ".txt");

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    SBuilderListing sbl = new SBuilderListing(_activeScenery);
                    sbl.Create(sfd.FileName, FsVersion.FSX);
                }
            }
		}

        /// <summary>
        /// Makes the button part of the split button open the menu as well, not only the arrow.
        /// </summary>
        private void tlistTools_ButtonClick(object sender, EventArgs e)
        {
            tlistTools.ShowDropDown();
        }

        private void createUsedTexturesListingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Title = @"Save texture list";
                sfd.Filter = @"Text file (*.txt)|*.txt|All files (*.*)|*.*";
                sfd.FilterIndex = 0;
                sfd.FileName = Path.ChangeExtension(LibraryCreatorXMLSettings.Default.LastOpenedFile, ".txt");

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    TextureListing lst = new TextureListing(_activeScenery);
                    lst.Create(sfd.FileName);
                }
            }
        }

        /// <summary>
        /// Rebuilds the recent file entries each time the menu opens, so it always reflects the
        /// current settings.
        /// </summary>
        private void tlstiOpen_DropDownOpening(object sender, EventArgs e)
        {
            this.tlstiOpen.DropDownItems.Clear();

            List<string> files = LastOpenedFiles.GetRecentlyUsedFiles(LibraryCreatorXMLSettings.Default.RecentFiles);

            foreach (string s in files)
            {
                this.tlstiOpen.DropDownItems.Add(s, null, this.tlstiRecentUsedFile_Click);
            }
        }

        /// <summary>
        /// The clicked item's ToString returns its text, which is the path added in
        /// tlstiOpen_DropDownOpening.
        /// </summary>
        private void tlstiRecentUsedFile_Click(object sender, EventArgs e)
        {
            LoadLibraryXml(sender.ToString());
        }

        private void openInModelConverterXToolStripMenuItem_Click(object sender, EventArgs e)
        {
			if (this.tvwMDL.SelectedNode == null)
			{
				return;
			}

			this.EnsureParentSelected();

            // Quotes the path so a model path with spaces reaches the program as one argument.
            var objRef = _activeScenery.ObjectReferenceList[tvwMDL.SelectedNode.Index];

            // Looks for ModelConverterX.exe in the folder the application started from.
            OpenFileLink.Open(Application.StartupPath + @"\ModelConverterX.exe", @"""" + objRef.Path + @"""");
        }

        /// <summary>
        /// Edit GUID is available only in FS2004 libraries.
        /// </summary>
        private void mnuContextObject_Opening(object sender, CancelEventArgs e)
        {
            editGUIDToolStripMenuItem.Enabled = _activeScenery.Version == FsVersion.FS2004;
        }

        private void editGUIDToolStripMenuItem_Click(object sender, EventArgs e)
        {
			this.EnsureParentSelected();

            ObjectReference objRef = this._activeScenery.ObjectReferenceList[this.tvwMDL.SelectedNode.Index];

            using (EditGUIDForm f = new EditGUIDForm(objRef.GUID))
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // Both copies are set because PopulateTree shows Statistics.Guid when
                    // statistics exist, so changing only GUID would not show in the tree.
                    objRef.GUID = f.GUID;
                    if (objRef.Statistics != null)
                    {
                        objRef.Statistics.Guid = f.GUID;
                    }

                    PopulateTree();
                    this.UpdateFormEnabled();
                }
            }
        }

		/// <summary>
		/// Detects writer settings once at startup; they are saved again on closing.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
            ObjectWriterSettingsWrapper.AutoDetectSettings();
		}

		/// <summary>
		/// Persists the last opened library, recent files and last model, together with the writer
		/// settings, when the window closes.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			LibraryCreatorXMLSettings.Default.Save();

			ObjectWriterSettingsWrapper.Save();
		}

		#region "Windows Form Designer generated code "

		/// <summary>
		/// Disposes the designer's component container, which owns the context menu, before the
		/// base form cleans up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and wires every handler; the tree's select, click and drag events,
		/// the toolbar buttons, the Tools menu, the context menu and the form's load and closing
		/// events all reach the methods above only through this wiring.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.ContentPael = new System.Windows.Forms.ToolStripContentPanel();
			this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
			this.tvwMDL = new System.Windows.Forms.TreeView();
			this.toolStripContainer2 = new System.Windows.Forms.ToolStripContainer();
			this.mnuContextObject = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuCopyClip = new System.Windows.Forms.ToolStripMenuItem();
			this.editGUIDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openInModelConverterXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.tlstiNew = new System.Windows.Forms.ToolStripButton();
			this.tlstiOpen = new System.Windows.Forms.ToolStripSplitButton();
			this.tlstiSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tlistTools = new System.Windows.Forms.ToolStripSplitButton();
			this.mnuToolsGUIDList = new System.Windows.Forms.ToolStripMenuItem();
			this.createUsedTexturesListingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuToolsSBuilder = new System.Windows.Forms.ToolStripMenuItem();
			this.createSBuilderXObjectListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStrip2 = new System.Windows.Forms.ToolStrip();
			this.tlstiAddMDL = new System.Windows.Forms.ToolStripButton();
			this.tlstiRemoveMDL = new System.Windows.Forms.ToolStripButton();
			this.tlstiReplaceMDL = new System.Windows.Forms.ToolStripButton();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.lblVersion = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripContainer2.SuspendLayout();
			this.mnuContextObject.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.toolStrip2.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// BottomToolStripPanel
			// 
			this.BottomToolStripPanel.Location = new System.Drawing.Point(0, 0);
			this.BottomToolStripPanel.Name = "BottomToolStripPanel";
			this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.BottomToolStripPanel.Size = new System.Drawing.Size(0, 0);
			// 
			// TopToolStripPanel
			// 
			this.TopToolStripPanel.Location = new System.Drawing.Point(0, 0);
			this.TopToolStripPanel.Name = "TopToolStripPanel";
			this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.TopToolStripPanel.Size = new System.Drawing.Size(0, 0);
			// 
			// RightToolStripPanel
			// 
			this.RightToolStripPanel.Location = new System.Drawing.Point(0, 0);
			this.RightToolStripPanel.Name = "RightToolStripPanel";
			this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.RightToolStripPanel.Size = new System.Drawing.Size(0, 0);
			// 
			// LeftToolStripPanel
			// 
			this.LeftToolStripPanel.Location = new System.Drawing.Point(0, 0);
			this.LeftToolStripPanel.Name = "LeftToolStripPanel";
			this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.LeftToolStripPanel.Size = new System.Drawing.Size(0, 0);
			// 
			// ContentPael
			// 
			this.ContentPael.Size = new System.Drawing.Size(125, 101);
			// 
			// ContentPanel
			// 
			this.ContentPanel.AutoScroll = true;
			this.ContentPanel.Enabled = false;
			this.ContentPanel.Size = new System.Drawing.Size(683, 454);
			this.ContentPanel.Visible = false;
			// 
			// tvwMDL
			// 
			this.tvwMDL.AllowDrop = true;
			this.tvwMDL.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvwMDL.Location = new System.Drawing.Point(0, 50);
			this.tvwMDL.Name = "tvwMDL";
			this.tvwMDL.Size = new System.Drawing.Size(548, 307);
			this.tvwMDL.TabIndex = 14;
			this.tvwMDL.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwMDL_AfterSelect);
			this.tvwMDL.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvwMDL_NodeMouseClick);
			this.tvwMDL.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvwMDL_DragDrop);
			this.tvwMDL.DragEnter += new System.Windows.Forms.DragEventHandler(this.tvwMDL_DragEnter);
			// 
			// toolStripContainer2
			// 
			// 
			// toolStripContainer2.ContentPanel
			// 
			this.toolStripContainer2.ContentPanel.Size = new System.Drawing.Size(551, 2);
			this.toolStripContainer2.Location = new System.Drawing.Point(12, 1);
			this.toolStripContainer2.Name = "toolStripContainer2";
			this.toolStripContainer2.Size = new System.Drawing.Size(551, 24);
			this.toolStripContainer2.TabIndex = 18;
			this.toolStripContainer2.Text = "toolStripContainer2";
			// 
			// mnuContextObject
			// 
			this.mnuContextObject.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuCopyClip,
            this.editGUIDToolStripMenuItem,
            this.openInModelConverterXToolStripMenuItem});
			this.mnuContextObject.Name = "cmnuCopyClip";
			this.mnuContextObject.Size = new System.Drawing.Size(213, 70);
			this.mnuContextObject.Opening += new System.ComponentModel.CancelEventHandler(this.mnuContextObject_Opening);
			// 
			// mnuCopyClip
			// 
			this.mnuCopyClip.Name = "mnuCopyClip";
			this.mnuCopyClip.Size = new System.Drawing.Size(212, 22);
			this.mnuCopyClip.Text = "&Copy GUID to clipboard";
			this.mnuCopyClip.Click += new System.EventHandler(this.mnuCopyClip_Click);
			// 
			// editGUIDToolStripMenuItem
			// 
			this.editGUIDToolStripMenuItem.Name = "editGUIDToolStripMenuItem";
			this.editGUIDToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
			this.editGUIDToolStripMenuItem.Text = "&Edit GUID";
			this.editGUIDToolStripMenuItem.Click += new System.EventHandler(this.editGUIDToolStripMenuItem_Click);
			// 
			// openInModelConverterXToolStripMenuItem
			// 
			this.openInModelConverterXToolStripMenuItem.Name = "openInModelConverterXToolStripMenuItem";
			this.openInModelConverterXToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
			this.openInModelConverterXToolStripMenuItem.Text = "Open in &ModelConverterX";
			this.openInModelConverterXToolStripMenuItem.Click += new System.EventHandler(this.openInModelConverterXToolStripMenuItem_Click);
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlstiNew,
            this.tlstiOpen,
            this.tlstiSave,
            this.toolStripSeparator3,
            this.tlistTools});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(548, 25);
			this.toolStrip1.TabIndex = 20;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// tlstiNew
			// 
			this.tlstiNew.Image = ((System.Drawing.Image)(resources.GetObject("tlstiNew.Image")));
			this.tlstiNew.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tlstiNew.Name = "tlstiNew";
			this.tlstiNew.Size = new System.Drawing.Size(51, 22);
			this.tlstiNew.Text = "&New";
			this.tlstiNew.Click += new System.EventHandler(this.mnuFileNew_Click);
			// 
			// tlstiOpen
			// 
			this.tlstiOpen.Image = ((System.Drawing.Image)(resources.GetObject("tlstiOpen.Image")));
			this.tlstiOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tlstiOpen.Name = "tlstiOpen";
			this.tlstiOpen.Size = new System.Drawing.Size(68, 22);
			this.tlstiOpen.Text = "&Open";
			this.tlstiOpen.ButtonClick += new System.EventHandler(this.mnuFileOpen_Click);
			this.tlstiOpen.DropDownOpening += new System.EventHandler(this.tlstiOpen_DropDownOpening);
			// 
			// tlstiSave
			// 
			this.tlstiSave.Image = ((System.Drawing.Image)(resources.GetObject("tlstiSave.Image")));
			this.tlstiSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tlstiSave.Name = "tlstiSave";
			this.tlstiSave.Size = new System.Drawing.Size(90, 22);
			this.tlstiSave.Text = "&Save Library";
			this.tlstiSave.Click += new System.EventHandler(this.mnuFileSave_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			// 
			// tlistTools
			// 
			this.tlistTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuToolsGUIDList,
            this.createUsedTexturesListingToolStripMenuItem,
            this.mnuToolsSBuilder,
            this.createSBuilderXObjectListToolStripMenuItem});
			this.tlistTools.Image = global::EvviRex.LibraryCreatorXML.Properties.Resources.wrench;
			this.tlistTools.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tlistTools.Name = "tlistTools";
			this.tlistTools.Size = new System.Drawing.Size(66, 22);
			this.tlistTools.Text = "&Tools";
			this.tlistTools.ButtonClick += new System.EventHandler(this.tlistTools_ButtonClick);
			// 
			// mnuToolsGUIDList
			// 
			this.mnuToolsGUIDList.Name = "mnuToolsGUIDList";
			this.mnuToolsGUIDList.Size = new System.Drawing.Size(225, 22);
			this.mnuToolsGUIDList.Text = "Create &GUID listing...";
			this.mnuToolsGUIDList.Click += new System.EventHandler(this.mnuToolsGUIDList_Click);
			// 
			// createUsedTexturesListingToolStripMenuItem
			// 
			this.createUsedTexturesListingToolStripMenuItem.Image = global::EvviRex.LibraryCreatorXML.Properties.Resources.pictures;
			this.createUsedTexturesListingToolStripMenuItem.Name = "createUsedTexturesListingToolStripMenuItem";
			this.createUsedTexturesListingToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
			this.createUsedTexturesListingToolStripMenuItem.Text = "Create used textures listing...";
			this.createUsedTexturesListingToolStripMenuItem.Click += new System.EventHandler(this.createUsedTexturesListingToolStripMenuItem_Click);
			// 
			// mnuToolsSBuilder
			// 
			this.mnuToolsSBuilder.Name = "mnuToolsSBuilder";
			this.mnuToolsSBuilder.Size = new System.Drawing.Size(225, 22);
			this.mnuToolsSBuilder.Text = "Create &SBuilder object list...";
			this.mnuToolsSBuilder.Click += new System.EventHandler(this.mnuToolsSBuilder_Click);
			// 
			// createSBuilderXObjectListToolStripMenuItem
			// 
			this.createSBuilderXObjectListToolStripMenuItem.Name = "createSBuilderXObjectListToolStripMenuItem";
			this.createSBuilderXObjectListToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
			this.createSBuilderXObjectListToolStripMenuItem.Text = "Create SBuilder&X object list...";
			this.createSBuilderXObjectListToolStripMenuItem.Click += new System.EventHandler(this.createSBuilderXObjectListToolStripMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStrip2
			// 
			this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlstiAddMDL,
            this.tlstiRemoveMDL,
            this.tlstiReplaceMDL});
			this.toolStrip2.Location = new System.Drawing.Point(0, 25);
			this.toolStrip2.Name = "toolStrip2";
			this.toolStrip2.Size = new System.Drawing.Size(548, 25);
			this.toolStrip2.TabIndex = 21;
			this.toolStrip2.Text = "toolStrip2";
			// 
			// tlstiAddMDL
			// 
			this.tlstiAddMDL.Image = global::EvviRex.LibraryCreatorXML.Properties.Resources.add;
			this.tlstiAddMDL.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tlstiAddMDL.Name = "tlstiAddMDL";
			this.tlstiAddMDL.Size = new System.Drawing.Size(77, 22);
			this.tlstiAddMDL.Text = "&Add MDL";
			this.tlstiAddMDL.Click += new System.EventHandler(this.cmdAdd_Click);
			// 
			// tlstiRemoveMDL
			// 
			this.tlstiRemoveMDL.Image = global::EvviRex.LibraryCreatorXML.Properties.Resources.delete;
			this.tlstiRemoveMDL.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tlstiRemoveMDL.Name = "tlstiRemoveMDL";
			this.tlstiRemoveMDL.Size = new System.Drawing.Size(98, 22);
			this.tlstiRemoveMDL.Text = "&Remove MDL";
			this.tlstiRemoveMDL.Click += new System.EventHandler(this.cmdRemove_Click);
			// 
			// tlstiReplaceMDL
			// 
			this.tlstiReplaceMDL.Image = global::EvviRex.LibraryCreatorXML.Properties.Resources.arrow_redo;
			this.tlstiReplaceMDL.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tlstiReplaceMDL.Name = "tlstiReplaceMDL";
			this.tlstiReplaceMDL.Size = new System.Drawing.Size(96, 22);
			this.tlstiReplaceMDL.Text = "Rep&lace MDL";
			this.tlstiReplaceMDL.Click += new System.EventHandler(this.cmdReplace_Click);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblVersion});
			this.statusStrip1.Location = new System.Drawing.Point(0, 357);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(548, 22);
			this.statusStrip1.TabIndex = 22;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// lblVersion
			// 
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(26, 17);
			this.lblVersion.Text = "FSX";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(548, 379);
			this.Controls.Add(this.tvwMDL);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.toolStrip2);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.toolStripContainer2);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.Text = "Library Creator XML";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.toolStripContainer2.ResumeLayout(false);
			this.toolStripContainer2.PerformLayout();
			this.mnuContextObject.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
