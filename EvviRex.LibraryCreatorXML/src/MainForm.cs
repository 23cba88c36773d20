/*
 * Main window of an editor for XML library sources. It loads a library into a Scenery through the
 * XML object reader and shows each object reference as a tree node with name, GUID and path
 * children. It lets the user add, remove or replace MDL models, edit GUIDs and write listings.
 * activeScenery is the shared state: every edit changes its ObjectReferenceList and then rebuilds
 * the whole tree with PopulateTree, so each root node's index matches its reference's index in
 * that list. Selection handlers first call EnsureParentSelected to move from a child to its root,
 * then use that index, and UpdateFormEnabled re-syncs the controls afterwards.
 */
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader;
using EvviRex.Object.Reader.Mdl_Bgl;
using EvviRex.Object.Writer;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using GuidConverter = EvviRex.Utils.FS.GuidConverter;

namespace EvviRex.LibraryCreatorXML
{
    public class MainForm : FormMemory
    {
        /// <summary>
        /// The library being edited. It is null until a file is opened or a new library is created,
        /// and the buttons that need it stay disabled while it is null.
        /// </summary>
        private Scenery activeScenery;
        /// <summary>
        /// Created once in the constructor and reused for each file opened; both constructor
        /// arguments are passed as null.
        /// </summary>
        private readonly ObjectReaderFactory _objectReaderFactory;

        /// <summary>
        /// Owns the context menu created with it, so Dispose releases that menu along with this
        /// container.
        /// </summary>
        private IContainer components;
        private ToolStripContentPanel ContentPael;
        private TreeView tvwMDL;
        private ToolStripContainer toolStripContainer2;
        private ToolStripPanel BottomToolStripPanel;
        private ToolStripPanel TopToolStripPanel;
        private ToolStripPanel RightToolStripPanel;
        private ToolStripPanel LeftToolStripPanel;
        private ToolStripContentPanel ContentPanel;
        private ContextMenuStrip mnuContextObject;
        private ToolStripMenuItem mnuCopyClip;
        private ToolStrip toolStrip1;
        private ToolStripButton tlstiNew;
        private ToolStripSplitButton tlstiOpen;
        private ToolStripButton tlstiSave;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSplitButton tlistTools;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton tlstiOptions;
        private ToolStripButton tlstiAbout;
        private ToolStripButton tlstiHelp;
        private ToolStripMenuItem mnuToolsGUIDList;
        private ToolStripMenuItem mnuToolsSBuilder;
        private ToolStripMenuItem createSBuilderXObjectListToolStripMenuItem;
        private ToolStrip toolStrip2;
        private ToolStripButton tlstiAddMDL;
        private ToolStripButton tlstiRemoveMDL;
        private ToolStripButton tlstiReplaceMDL;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel lblVersion;
        private ToolStripMenuItem createUsedTexturesListingToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem openInModelConverterXToolStripMenuItem;
        private ToolStripMenuItem editGUIDToolStripMenuItem;

        public MainForm(string[] args)
        {
            InitializeComponent();

            _objectReaderFactory = new ObjectReaderFactory(null, null);

            // Runs before any library exists, so the add, remove, replace, save and tools buttons
            // start disabled.
            UpdateFormEnabled();

            // A single command-line argument naming an existing file is opened at start; any other
            // argument list is ignored.
            if (args.Length == 1 && File.Exists(args[0]))
            {
                LoadLibraryXML(args[0]);
            }
        }

        /// <summary>
        /// Opens an XML library, replacing activeScenery, then rebuilds the tree and control
        /// states. The file is recorded as last opened and put in the recent list before it is
        /// read, so it is listed even if the read throws.
        /// </summary>
        private void LoadLibraryXML(string filename)
        {
            // save the filename
            LibraryCreatorXMLSettings.Default.LastOpenedFile = filename;

            // put in list of last opened files
            StringCollection sourceCollection = LibraryCreatorXMLSettings.Default.RecentFiles;
            LibraryCreatorXMLSettings.Default.RecentFiles = LastOpenedFiles.SetRecentlyUsedFile(filename, sourceCollection);

            var reader = _objectReaderFactory.CreateReader(ObjectReaderType.Xml) as XmlReader;
            reader.ReadModelDataAsReference = true;
            activeScenery = reader.Read(filename, null);

            PopulateTree();
            UpdateFormEnabled();

        }

        /// <summary>
        /// Rebuilds the tree from scratch, with one root node per object reference in list order.
        /// Remove, replace, copy, edit and open rely on this order to map a selected root node's
        /// Index back into ObjectReferenceList.
        /// </summary>
        private void PopulateTree()
        {
            tvwMDL.Nodes.Clear();

            foreach (ObjectReference objRef in activeScenery.ObjectReferenceList)
            {
                // Defaults come from the reference itself: its stored GUID and its file name
                // without extension, e.g. C:\obj\hangar.mdl gives hangar.
                Guid guid = objRef.GUID;
                string name = Path.GetFileNameWithoutExtension(objRef.Path);
                bool modelFound = false;

                // When the model's statistics were read, their GUID and name take precedence and
                // the node is drawn normally; otherwise AddTreeNode colors the node and its
                // children red.
                if (objRef.Statistics != null)
                {
                    guid = objRef.Statistics.Guid;
                    name = objRef.Statistics.Name;
                    modelFound = true;
                }

                // An FS2004 library shows GUIDs in the form produced by GuidConverter.FSXtoFS2004;
                // other versions use Guid.ToString().
                if (activeScenery.Version == FsVersion.FS2004)
                    AddTreeNode(Path.GetFileNameWithoutExtension(objRef.Path), GuidConverter.FSXtoFS2004(guid), objRef.Path, name, modelFound);
                else
                    AddTreeNode(Path.GetFileNameWithoutExtension(objRef.Path), guid.ToString(), objRef.Path, name, modelFound);
            }

            if (tvwMDL.Nodes.Count > 0) // expand first node
            {
                tvwMDL.Nodes[0].Expand();
                tvwMDL.Nodes[0].Collapse();
            }
        }

        /// <summary>
        /// Syncs the buttons, window title and version label with activeScenery and the tree
        /// selection. Remove and Replace are enabled only with a selected node, because their
        /// handlers read tvwMDL.SelectedNode without a null check.
        /// </summary>
        private void UpdateFormEnabled()
        {
            if (activeScenery == null)
            {
                tlstiAddMDL.Enabled = false;
                tlstiRemoveMDL.Enabled = false;
                tlstiReplaceMDL.Enabled = false;
                tlstiSave.Enabled = false;
                tlistTools.Enabled = false;
                this.Text = "Library Creator XML";
            }
            else
            {
                if (tvwMDL.SelectedNode == null)
                {
                    tlstiRemoveMDL.Enabled = false;
                    tlstiReplaceMDL.Enabled = false;
                }
                else
                {
                    tlstiRemoveMDL.Enabled = true;
                    tlstiReplaceMDL.Enabled = true;
                }

                tlstiSave.Enabled = true;
                tlstiAddMDL.Enabled = true;
                tlistTools.Enabled = true;
                // The title uses the library path without its extension; a new library, whose path
                // is unnamed, shows unnamed after the dash.
                this.Text = "Library Creator XML - " + Path.GetFileNameWithoutExtension(activeScenery.Path);
            }

            // Any version not listed here, including Unknown for a new library, clears the label.
            if (activeScenery != null && activeScenery.Version == FsVersion.FSX)
                lblVersion.Text = "FSX";
            else if (activeScenery != null && activeScenery.Version == FsVersion.FS2004)
                lblVersion.Text = "FS2004";
            else if (activeScenery != null && activeScenery.Version == FsVersion.Prepar3Dv2)
                lblVersion.Text = "P3D v2";
            else if (activeScenery != null && activeScenery.Version == FsVersion.Prepar3Dv4)
                lblVersion.Text = "P3D v4";
            else if (activeScenery != null && activeScenery.Version == FsVersion.Prepar3Dv44)
                lblVersion.Text = "P3D v4.4";
            else
                lblVersion.Text = "";
        }

        /// <summary>
        /// Lets the user pick one or more MDL files and passes each to AddMDL, which validates it
        /// and rejects it separately with a message. The dialog starts at the last added object
        /// when one is recorded.
        /// </summary>
        private void cmdAdd_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                // Initialise openFileDialog
                fileDialog.Title = "Select MDL objects to add to library";
                fileDialog.Filter = "MDL file (*.mdl)|*.mdl|All files (*.*)|*.*";
                fileDialog.FilterIndex = 0;
                fileDialog.Multiselect = true;

                if (LibraryCreatorXMLSettings.Default.LastOpenedObject != string.Empty)
                {
                    fileDialog.InitialDirectory = Path.GetDirectoryName(LibraryCreatorXMLSettings.Default.LastOpenedObject);
                    fileDialog.FileName = Path.GetFileName(LibraryCreatorXMLSettings.Default.LastOpenedObject);
                }

                // Add new file if chosen
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    foreach (string fileName in fileDialog.FileNames)
                    {
                        AddMDL(fileName);
                    }

                    UpdateFormEnabled();
                }
            }
        }

        /// <summary>
        /// Returns false after a warning when the model's version is Unknown or conflicts with the
        /// library. It dereferences Statistics without a null check.
        /// </summary>
        private bool CheckValidMDL(ObjectReference objRef)
        {
            // Check that valid MDL
            if (objRef.Statistics.Version == FsVersion.Unknown)
            {
                MessageBox.Show(objRef.Path + " is not a valid MDL file", Application.ProductName,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return false;
            }

            // An FS2004 library accepts only FS2004 models. A library whose version is numerically
            // at or above FSX rejects FS2004 models. Other combinations pass this check.
            bool mixedFs2004 = activeScenery.Version == FsVersion.FS2004 &&
                                activeScenery.Version != objRef.Statistics.Version;
            bool mixedFsx = ((int)activeScenery.Version >= (int)FsVersion.FSX) &&
                            objRef.Statistics.Version == FsVersion.FS2004;

            if (mixedFs2004 || mixedFsx)
            {
                MessageBox.Show(objRef.Path + " is made for a different version of FS than the other objects " +
                                "in your library, you can not mix MDL files for FSX and FS2004 in the same library", Application.ProductName,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a reference for an MDL file from its read statistics. FS2004 models get a freshly
        /// generated GUID on every call, so reading the same file twice gives different GUIDs. The
        /// reference's GUID is then copied from the statistics so that both agree.
        /// </summary>
        private static ObjectReference CreateObjectReference(string filename)
        {
            MdlStatsReader reader = new MdlStatsReader();

            ObjectReference objRef = new ObjectReference();
            objRef.Path = filename;
            objRef.Statistics = reader.GetStatistics(filename);

            if (objRef.Statistics.Version == FsVersion.FS2004)
                objRef.Statistics.Guid = Guid.NewGuid(); // Get new GUID

            objRef.GUID = objRef.Statistics.Guid;

            return objRef;
        }

        /// <summary>
        /// Adds the file only when it passes the version check and its path is not yet in the
        /// library. The tree is rebuilt once per added file, so a multi-file add rebuilds it
        /// several times.
        /// </summary>
        private void AddMDL(string filename)
        {
            ObjectReference objRef = CreateObjectReference(filename);

            if (CheckValidMDL(objRef) && ObjectNotInLibrary(objRef))
            {
                activeScenery.AddItem(objRef);

                // The library version only moves up here: it takes the model's version when that
                // enum value is greater.
                if ((int)objRef.Statistics.Version > (int)activeScenery.Version)
                    activeScenery.Version = objRef.Statistics.Version;

                PopulateTree();

                // Remembered so the add and replace dialogs open at this file next time.
                LibraryCreatorXMLSettings.Default.LastOpenedObject = filename;
            }
        }

        /// <summary>
        /// Duplicates are found by exact, case-sensitive path string comparison, so the same file
        /// reached through a differently cased path counts as new.
        /// </summary>
        private bool ObjectNotInLibrary(ObjectReference modRef)
        {
            foreach (ObjectReference objRef in activeScenery.ObjectReferenceList)
            {
                if (objRef.Path == modRef.Path)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Creates one root node with three children, in the order name, GUID, path. Every node
        /// shares the object context menu, so right-clicking a child works too, and
        /// EnsureParentSelected maps it back to the root.
        /// </summary>
        private void AddTreeNode(string text, string GUID, string path, string name, bool modelFound)
        {
            TreeNode node = new TreeNode(text);
            node.ContextMenuStrip = mnuContextObject;

            TreeNode subNode1 = new TreeNode("GUID: " + GUID);
            subNode1.ContextMenuStrip = mnuContextObject;

            TreeNode subNode2 = new TreeNode("Path: " + path);
            subNode2.ContextMenuStrip = mnuContextObject;

            TreeNode subNode3 = new TreeNode("Name: " + name);
            subNode3.ContextMenuStrip = mnuContextObject;

            node.Nodes.Add(subNode3);
            node.Nodes.Add(subNode1);
            node.Nodes.Add(subNode2);

            if (!modelFound)
            {
                node.ForeColor = Color.Red;
                subNode1.ForeColor = Color.Red;
                subNode2.ForeColor = Color.Red;
                subNode3.ForeColor = Color.Red;
            }

            tvwMDL.Nodes.Add(node);
        }

        /// <summary>
        /// Opens a library chosen in a file dialog that starts at the last opened library when one
        /// is recorded.
        /// </summary>
        private void mnuFileOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                // Initialise openFileDialog
                fileDialog.Title = "Select XML library source to open";
                fileDialog.Filter = "XML file (*.xml)|*.xml|All files (*.*)|*.*";
                fileDialog.FilterIndex = 0;

                if (LibraryCreatorXMLSettings.Default.LastOpenedFile != string.Empty)
                {
                    fileDialog.InitialDirectory = Path.GetDirectoryName(LibraryCreatorXMLSettings.Default.LastOpenedFile);
                    fileDialog.FileName = Path.GetFileName(LibraryCreatorXMLSettings.Default.LastOpenedFile);
                }

                // Open file if chosen
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    LoadLibraryXML(fileDialog.FileName);
                }
            }
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            using (AboutForm aboutDialog = new AboutForm())
            {
                aboutDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Each selection change re-evaluates whether Remove and Replace are enabled.
        /// </summary>
        private void tvwMDL_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateFormEnabled();
        }

        /// <summary>
        /// Removes the reference at the selected root's index and rebuilds the tree.
        /// </summary>
        private void cmdRemove_Click(object sender, EventArgs e)
        {
            EnsureParentSelected();

            // Remove selected from library and update tree
            activeScenery.RemoveItem(activeScenery.ObjectReferenceList[tvwMDL.SelectedNode.Index]);

            PopulateTree();
            UpdateFormEnabled();

            // With an Unknown version again, the next model added through AddMDL can set the
            // library version, as it does for a new library.
            if (activeScenery.ObjectReferenceList.Count == 0)
                activeScenery.Version = FsVersion.Unknown;
        }

        /// <summary>
        /// Starts an empty library with Unknown version and the path unnamed, dropping any loaded
        /// one.
        /// </summary>
        private void mnuFileNew_Click(object sender, EventArgs e)
        {
            // Create new library
            activeScenery = new Scenery();
            activeScenery.Version = FsVersion.Unknown;
            activeScenery.Path = "unnamed";

            PopulateTree();
            UpdateFormEnabled();
        }

        /// <summary>
        /// Saving is handed to SaveForm, which receives the current library.
        /// </summary>
        private void mnuFileSave_Click(object sender, EventArgs e)
        {
            using (SaveForm saveFormDialog = new SaveForm(activeScenery))
            {
                saveFormDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the online manual through OpenFileLink, passing no arguments.
        /// </summary>
        private void mnuManual_Click(object sender, EventArgs e)
        {
            string link = "https://www.fsdeveloper.com/wiki/index.php?title=Library_Creator_XML_2.0";

            OpenFileLink.Open(link, "");
        }

        /// <summary>
        /// Picks one MDL file to replace the selected reference through ReplaceMDL.
        /// </summary>
        private void cmdReplace_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                // Initialise openFileDialog
                fileDialog.Title = "Select replacement MDL file";
                fileDialog.Filter = "MDL file (*.mdl)|*.mdl|All files (*.*)|*.*";
                fileDialog.FilterIndex = 0;

                if (LibraryCreatorXMLSettings.Default.LastOpenedObject != string.Empty)
                {
                    fileDialog.InitialDirectory = Path.GetDirectoryName(LibraryCreatorXMLSettings.Default.LastOpenedObject);
                    fileDialog.FileName = Path.GetFileName(LibraryCreatorXMLSettings.Default.LastOpenedObject);
                }

                // Replace with new file if chosen
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    ReplaceMDL(fileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// The tree is two levels deep, so a selected child's parent is the root whose Index maps
        /// into ObjectReferenceList. Callers must make sure a node is selected, because a null
        /// SelectedNode throws here.
        /// </summary>
        private void EnsureParentSelected()
        {
            // if selecting a child node, use parent
            if (tvwMDL.SelectedNode.Parent != null)
                tvwMDL.SelectedNode = tvwMDL.SelectedNode.Parent;
        }

        /// <summary>
        /// Swaps the selected reference for one built from filename, after the same checks as
        /// adding. Because the path check covers the whole library, choosing the file already at
        /// the selected node is refused as well.
        /// </summary>
        private void ReplaceMDL(string filename)
        {
            ObjectReference objRef = CreateObjectReference(filename);

            if (CheckValidMDL(objRef) && ObjectNotInLibrary(objRef))
            {
                EnsureParentSelected();

                // if Fs2004 reference already exists, then preserve GUID of existing node
                if (activeScenery.Version == FsVersion.FS2004)
                {
                    ObjectReference existingObjRef = activeScenery.ObjectReferenceList[this.tvwMDL.SelectedNode.Index];
                    objRef.GUID = existingObjRef.GUID;
                    objRef.Statistics.Guid = existingObjRef.GUID;
                }

                // The index is read after EnsureParentSelected, so it is the root's index and not
                // a child's.
                activeScenery.ReplaceItem(activeScenery.ObjectReferenceList[tvwMDL.SelectedNode.Index], objRef);

                PopulateTree();
                UpdateFormEnabled();

                LibraryCreatorXMLSettings.Default.LastOpenedObject = filename;
            }
        }

        /// <summary>
        /// Writes an SBuilderListing for the FS2004 version; the other SBuilder menu item differs
        /// only in passing FsVersion.FSX to Create.
        /// </summary>
        private void mnuToolsSBuilder_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog fileDialog = new SaveFileDialog())
            {
                // Initialise saveFileDialog
                fileDialog.Title = "Save SBuilder object file";
                fileDialog.Filter = "Applications (*.txt)|*.txt|All files (*.*)|*.*";
                fileDialog.FilterIndex = 0;
                // Suggests the last opened library path with its extension changed to .txt, e.g.
                // lib.xml becomes lib.txt.
                fileDialog.FileName = Path.ChangeExtension(LibraryCreatorXMLSettings.Default.LastOpenedFile, ".txt");

                // Save file if chosen
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    SBuilderListing sbuilderListing = new SBuilderListing(activeScenery);
                    sbuilderListing.Create(fileDialog.FileName, FsVersion.FS2004);
                }
            }
        }

        /// <summary>
        /// Adds each dropped file through AddMDL, in order. Any exception ends the loop silently,
        /// so the files after the failing one are not added.
        /// </summary>
        private void tvwMDL_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                Array fileNames = (Array)e.Data.GetData(DataFormats.FileDrop);

                // iterate through all dragged files
                foreach (object objFile in fileNames)
                {
                    AddMDL(objFile.ToString());
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Accepts only file drops, and only once a library exists, because AddMDL writes into
        /// activeScenery.
        /// </summary>
        private void tvwMDL_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && activeScenery != null)
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Copies the GUID of the selected entry to the clipboard; a selected child is first mapped
        /// to its root.
        /// </summary>
        private void mnuCopyClip_Click(object sender, EventArgs e)
        {
            if (tvwMDL.SelectedNode != null)
            {
                EnsureParentSelected();
                ObjectReference objRef = activeScenery.ObjectReferenceList[tvwMDL.SelectedNode.Index];
                // The format follows the model's version, or the library's when the model was not
                // read, and matches the GUID form shown in the tree.
                if ((objRef.Statistics != null ? objRef.Statistics.Version : activeScenery.Version) == FsVersion.FS2004)
                    Clipboard.SetDataObject(GuidConverter.FSXtoFS2004(objRef.GUID));
                else
                    Clipboard.SetDataObject(objRef.GUID.ToString());
            }
        }

        /// <summary>
        /// A TreeView does not select a node on right-click by itself. Selecting on any click makes
        /// the context menu act on the node that was clicked.
        /// </summary>
        private void tvwMDL_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            tvwMDL.SelectedNode = e.Node;
        }

        /// <summary>
        /// Writes a GUID listing of the library to the chosen file through GuidListing.
        /// </summary>
        private void mnuToolsGUIDList_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog fileDialog = new SaveFileDialog())
            {
                // Initialise saveFileDialog
                fileDialog.Title = "Save GUID list";
                fileDialog.Filter = "Text file (*.txt)|*.txt|All files (*.*)|*.*";
                fileDialog.FilterIndex = 0;
                fileDialog.FileName = Path.ChangeExtension(LibraryCreatorXMLSettings.Default.LastOpenedFile, ".txt");

                // Save file if chosen
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    GuidListing guidList = new GuidListing(activeScenery);
                    guidList.Create(fileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Same as the FS2004 SBuilder listing, but passes FsVersion.FSX to Create.
        /// </summary>
        private void createSBuilderXObjectListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog fileDialog = new SaveFileDialog())
            {
                // Initialise saveFileDialog
                fileDialog.Title = "Save SBuilderX object file";
                fileDialog.Filter = "Applications (*.txt)|*.txt|All files (*.*)|*.*";
                fileDialog.FilterIndex = 0;
                fileDialog.FileName = Path.ChangeExtension(LibraryCreatorXMLSettings.Default.LastOpenedFile, ".txt");

                // Save file if chosen
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    SBuilderListing sbuilderListing = new SBuilderListing(activeScenery);
                    sbuilderListing.Create(fileDialog.FileName, FsVersion.FSX);
                }
            }
        }

        private void tlstiOptions_Click(object sender, EventArgs e)
        {
            using (OptionsForm optionsForm = new OptionsForm())
            {
                optionsForm.ShowDialog();
            }
        }

        /// <summary>
        /// Clicking the main part of the split button opens the same drop-down as its arrow.
        /// </summary>
        private void tlistTools_ButtonClick(object sender, EventArgs e)
        {
            tlistTools.ShowDropDown();
        }

        /// <summary>
        /// Writes a listing of the textures used by the library's models to the chosen file through
        /// TextureListing.
        /// </summary>
        private void createUsedTexturesListingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog fileDialog = new SaveFileDialog())
            {
                // Initialise saveFileDialog
                fileDialog.Title = "Save texture list";
                fileDialog.Filter = "Text file (*.txt)|*.txt|All files (*.*)|*.*";
                fileDialog.FilterIndex = 0;
                fileDialog.FileName = Path.ChangeExtension(LibraryCreatorXMLSettings.Default.LastOpenedFile, ".txt");

                // Save file if chosen
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    TextureListing textureList = new TextureListing(activeScenery);
                    textureList.Create(fileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Rebuilds the recent-file items each time the drop-down opens, so files opened since then
        /// appear. Each item's text is a file path, and all items share one click handler.
        /// </summary>
        private void tlstiOpen_DropDownOpening(object sender, EventArgs e)
        {
            tlstiOpen.DropDownItems.Clear();
            StringCollection recentList = LibraryCreatorXMLSettings.Default.RecentFiles;
            foreach (string file in LastOpenedFiles.GetRecentlyUsedFiles(recentList))
            {
                tlstiOpen.DropDownItems.Add(file, (Image)null, tlstiRecentUsedFile_Click);
            }
        }

        private void tlstiRecentUsedFile_Click(object sender, EventArgs e)
        {
            // ToolStripItem.ToString returns the item's Text, which here is the file path set in
            // tlstiOpen_DropDownOpening.
            LoadLibraryXML(sender.ToString());
        }

        /// <summary>
        /// Starts the converter executable from the application's start folder. The model path is
        /// wrapped in double quotes so a path with spaces arrives as one argument.
        /// </summary>
        private void openInModelConverterXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tvwMDL.SelectedNode != null)
            {
                EnsureParentSelected();
                ObjectReference objRef = activeScenery.ObjectReferenceList[tvwMDL.SelectedNode.Index];
                OpenFileLink.Open(Application.StartupPath + "\\ModelConverterX.exe", "\"" + objRef.Path + "\"");
            }
        }

        /// <summary>
        /// GUID editing is offered only in FS2004 libraries, where CreateObjectReference generates
        /// GUIDs instead of taking them from the model.
        /// </summary>
        private void mnuContextObject_Opening(object sender, CancelEventArgs e)
        {
            editGUIDToolStripMenuItem.Enabled = activeScenery.Version == FsVersion.FS2004;
        }

        /// <summary>
        /// Edits the selected root's GUID in place. It writes the new value to the reference and,
        /// when present, to its statistics, because PopulateTree shows the statistics GUID whenever
        /// statistics exist.
        /// </summary>
        private void editGUIDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EnsureParentSelected();
            ObjectReference objRef = activeScenery.ObjectReferenceList[tvwMDL.SelectedNode.Index];

            using (EditGUIDForm editForm = new EditGUIDForm(objRef.GUID))
            {
                if (editForm.ShowDialog() == DialogResult.OK)
                {
                    objRef.GUID = editForm.GUID;
                    if (objRef.Statistics != null)
                        objRef.Statistics.Guid = editForm.GUID;

                    PopulateTree();
                    UpdateFormEnabled();
                }
            }
        }

        /// <summary>
        /// Writer settings are detected once at startup and saved again in MainForm_FormClosing.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            ObjectWriterSettingsWrapper.AutoDetectSettings();
        }

        /// <summary>
        /// Persists the application settings, including the recent files and last opened paths
        /// changed during the session, and the writer settings.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            LibraryCreatorXMLSettings.Default.Save();
            ObjectWriterSettingsWrapper.Save();
        }

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            BottomToolStripPanel = new ToolStripPanel();
            TopToolStripPanel = new ToolStripPanel();
            RightToolStripPanel = new ToolStripPanel();
            LeftToolStripPanel = new ToolStripPanel();
            ContentPael = new ToolStripContentPanel();
            ContentPanel = new ToolStripContentPanel();
            tvwMDL = new TreeView();
            toolStripContainer2 = new ToolStripContainer();
            mnuContextObject = new ContextMenuStrip(components);
            mnuCopyClip = new ToolStripMenuItem();
            editGUIDToolStripMenuItem = new ToolStripMenuItem();
            openInModelConverterXToolStripMenuItem = new ToolStripMenuItem();
            toolStrip1 = new ToolStrip();
            tlstiNew = new ToolStripButton();
            tlstiOpen = new ToolStripSplitButton();
            tlstiSave = new ToolStripButton();
            toolStripSeparator3 = new ToolStripSeparator();
            tlistTools = new ToolStripSplitButton();
            mnuToolsGUIDList = new ToolStripMenuItem();
            createUsedTexturesListingToolStripMenuItem = new ToolStripMenuItem();
            mnuToolsSBuilder = new ToolStripMenuItem();
            createSBuilderXObjectListToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator4 = new ToolStripSeparator();
            tlstiOptions = new ToolStripButton();
            tlstiAbout = new ToolStripButton();
            tlstiHelp = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStrip2 = new ToolStrip();
            tlstiAddMDL = new ToolStripButton();
            tlstiRemoveMDL = new ToolStripButton();
            tlstiReplaceMDL = new ToolStripButton();
            statusStrip1 = new StatusStrip();
            lblVersion = new ToolStripStatusLabel();
            toolStripContainer2.SuspendLayout();
            mnuContextObject.SuspendLayout();
            toolStrip1.SuspendLayout();
            toolStrip2.SuspendLayout();
            statusStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // BottomToolStripPanel
            // 
            BottomToolStripPanel.Location = new System.Drawing.Point(0, 0);
            BottomToolStripPanel.Name = "BottomToolStripPanel";
            BottomToolStripPanel.Orientation = Orientation.Horizontal;
            BottomToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            BottomToolStripPanel.Size = new Size(0, 0);
            // 
            // TopToolStripPanel
            // 
            TopToolStripPanel.Location = new System.Drawing.Point(0, 0);
            TopToolStripPanel.Name = "TopToolStripPanel";
            TopToolStripPanel.Orientation = Orientation.Horizontal;
            TopToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            TopToolStripPanel.Size = new Size(0, 0);
            // 
            // RightToolStripPanel
            // 
            RightToolStripPanel.Location = new System.Drawing.Point(0, 0);
            RightToolStripPanel.Name = "RightToolStripPanel";
            RightToolStripPanel.Orientation = Orientation.Horizontal;
            RightToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            RightToolStripPanel.Size = new Size(0, 0);
            // 
            // LeftToolStripPanel
            // 
            LeftToolStripPanel.Location = new System.Drawing.Point(0, 0);
            LeftToolStripPanel.Name = "LeftToolStripPanel";
            LeftToolStripPanel.Orientation = Orientation.Horizontal;
            LeftToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            LeftToolStripPanel.Size = new Size(0, 0);
            // 
            // ContentPael
            // 
            ContentPael.Size = new Size(125, 101);
            // 
            // ContentPanel
            // 
            ContentPanel.AutoScroll = true;
            ContentPanel.Enabled = false;
            ContentPanel.Size = new Size(683, 454);
            ContentPanel.Visible = false;
            // 
            // tvwMDL
            // 
            tvwMDL.AllowDrop = true;
            tvwMDL.Dock = DockStyle.Fill;
            tvwMDL.Location = new System.Drawing.Point(0, 50);
            tvwMDL.Name = "tvwMDL";
            tvwMDL.Size = new Size(548, 307);
            tvwMDL.TabIndex = 14;
            tvwMDL.AfterSelect += tvwMDL_AfterSelect;
            tvwMDL.NodeMouseClick += tvwMDL_NodeMouseClick;
            tvwMDL.DragDrop += tvwMDL_DragDrop;
            tvwMDL.DragEnter += tvwMDL_DragEnter;
            // 
            // toolStripContainer2
            // 
            // 
            // toolStripContainer2.ContentPanel
            // 
            toolStripContainer2.ContentPanel.Size = new Size(551, 2);
            toolStripContainer2.Location = new System.Drawing.Point(12, 1);
            toolStripContainer2.Name = "toolStripContainer2";
            toolStripContainer2.Size = new Size(551, 24);
            toolStripContainer2.TabIndex = 18;
            toolStripContainer2.Text = "toolStripContainer2";
            // 
            // mnuContextObject
            // 
            mnuContextObject.Items.AddRange(new ToolStripItem[] { mnuCopyClip, editGUIDToolStripMenuItem, openInModelConverterXToolStripMenuItem });
            mnuContextObject.Name = "cmnuCopyClip";
            mnuContextObject.Size = new Size(213, 70);
            mnuContextObject.Opening += mnuContextObject_Opening;
            // 
            // mnuCopyClip
            // 
            mnuCopyClip.Name = "mnuCopyClip";
            mnuCopyClip.Size = new Size(212, 22);
            mnuCopyClip.Text = "&Copy GUID to clipboard";
            mnuCopyClip.Click += mnuCopyClip_Click;
            // 
            // editGUIDToolStripMenuItem
            // 
            editGUIDToolStripMenuItem.Name = "editGUIDToolStripMenuItem";
            editGUIDToolStripMenuItem.Size = new Size(212, 22);
            editGUIDToolStripMenuItem.Text = "&Edit GUID";
            editGUIDToolStripMenuItem.Click += editGUIDToolStripMenuItem_Click;
            // 
            // openInModelConverterXToolStripMenuItem
            // 
            openInModelConverterXToolStripMenuItem.Name = "openInModelConverterXToolStripMenuItem";
            openInModelConverterXToolStripMenuItem.Size = new Size(212, 22);
            openInModelConverterXToolStripMenuItem.Text = "Open in &ModelConverterX";
            openInModelConverterXToolStripMenuItem.Click += openInModelConverterXToolStripMenuItem_Click;
            // 
            // toolStrip1
            // 
            toolStrip1.Items.AddRange(new ToolStripItem[] { tlstiNew, tlstiOpen, tlstiSave, toolStripSeparator3, tlistTools, toolStripSeparator4, tlstiOptions, tlstiAbout, tlstiHelp, toolStripSeparator1 });
            toolStrip1.Location = new System.Drawing.Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size(548, 25);
            toolStrip1.TabIndex = 20;
            toolStrip1.Text = "toolStrip1";
            // 
            // tlstiNew
            // 
            tlstiNew.Image = (Image)resources.GetObject("tlstiNew.Image");
            tlstiNew.ImageTransparentColor = Color.Magenta;
            tlstiNew.Name = "tlstiNew";
            tlstiNew.Size = new Size(51, 22);
            tlstiNew.Text = "&New";
            tlstiNew.Click += mnuFileNew_Click;
            // 
            // tlstiOpen
            // 
            tlstiOpen.Image = (Image)resources.GetObject("tlstiOpen.Image");
            tlstiOpen.ImageTransparentColor = Color.Magenta;
            tlstiOpen.Name = "tlstiOpen";
            tlstiOpen.Size = new Size(68, 22);
            tlstiOpen.Text = "&Open";
            tlstiOpen.ButtonClick += mnuFileOpen_Click;
            tlstiOpen.DropDownOpening += tlstiOpen_DropDownOpening;
            // 
            // tlstiSave
            // 
            tlstiSave.Image = (Image)resources.GetObject("tlstiSave.Image");
            tlstiSave.ImageTransparentColor = Color.Magenta;
            tlstiSave.Name = "tlstiSave";
            tlstiSave.Size = new Size(90, 22);
            tlstiSave.Text = "&Save Library";
            tlstiSave.Click += mnuFileSave_Click;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new Size(6, 25);
            // 
            // tlistTools
            // 
            tlistTools.DropDownItems.AddRange(new ToolStripItem[] { mnuToolsGUIDList, createUsedTexturesListingToolStripMenuItem, mnuToolsSBuilder, createSBuilderXObjectListToolStripMenuItem });
            tlistTools.Image = global::EvviRex.LibraryCreatorXML.Properties.Resources.wrench;
            tlistTools.ImageTransparentColor = Color.Magenta;
            tlistTools.Name = "tlistTools";
            tlistTools.Size = new Size(66, 22);
            tlistTools.Text = "&Tools";
            tlistTools.ButtonClick += tlistTools_ButtonClick;
            // 
            // mnuToolsGUIDList
            // 
            mnuToolsGUIDList.Name = "mnuToolsGUIDList";
            mnuToolsGUIDList.Size = new Size(225, 22);
            mnuToolsGUIDList.Text = "Create &GUID listing...";
            mnuToolsGUIDList.Click += mnuToolsGUIDList_Click;
            // 
            // createUsedTexturesListingToolStripMenuItem
            // 
            createUsedTexturesListingToolStripMenuItem.Image = global::EvviRex.LibraryCreatorXML.Properties.Resources.pictures;
            createUsedTexturesListingToolStripMenuItem.Name = "createUsedTexturesListingToolStripMenuItem";
            createUsedTexturesListingToolStripMenuItem.Size = new Size(225, 22);
            createUsedTexturesListingToolStripMenuItem.Text = "Create used textures listing...";
            createUsedTexturesListingToolStripMenuItem.Click += createUsedTexturesListingToolStripMenuItem_Click;
            // 
            // mnuToolsSBuilder
            // 
            mnuToolsSBuilder.Name = "mnuToolsSBuilder";
            mnuToolsSBuilder.Size = new Size(225, 22);
            mnuToolsSBuilder.Text = "Create &SBuilder object list...";
            mnuToolsSBuilder.Click += mnuToolsSBuilder_Click;
            // 
            // createSBuilderXObjectListToolStripMenuItem
            // 
            createSBuilderXObjectListToolStripMenuItem.Name = "createSBuilderXObjectListToolStripMenuItem";
            createSBuilderXObjectListToolStripMenuItem.Size = new Size(225, 22);
            createSBuilderXObjectListToolStripMenuItem.Text = "Create SBuilder&X object list...";
            createSBuilderXObjectListToolStripMenuItem.Click += createSBuilderXObjectListToolStripMenuItem_Click;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new Size(6, 25);
            // 
            // tlstiOptions
            // 
            tlstiOptions.Image = global::EvviRex.LibraryCreatorXML.Properties.Resources.page_white_wrench;
            tlstiOptions.ImageTransparentColor = Color.Magenta;
            tlstiOptions.Name = "tlstiOptions";
            tlstiOptions.Size = new Size(69, 22);
            tlstiOptions.Text = "O&ptions";
            tlstiOptions.Click += tlstiOptions_Click;
            // 
            // tlstiAbout
            // 
            tlstiAbout.Alignment = ToolStripItemAlignment.Right;
            tlstiAbout.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tlstiAbout.ImageTransparentColor = Color.Magenta;
            tlstiAbout.Name = "tlstiAbout";
            tlstiAbout.Size = new Size(23, 22);
            tlstiAbout.Text = "toolStripButton6";
            tlstiAbout.Click += mnuAbout_Click;
            // 
            // tlstiHelp
            // 
            tlstiHelp.Alignment = ToolStripItemAlignment.Right;
            tlstiHelp.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tlstiHelp.ImageTransparentColor = Color.Magenta;
            tlstiHelp.Name = "tlstiHelp";
            tlstiHelp.Size = new Size(23, 22);
            tlstiHelp.Text = "Show manual";
            tlstiHelp.Click += mnuManual_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(6, 25);
            // 
            // toolStrip2
            // 
            toolStrip2.Items.AddRange(new ToolStripItem[] { tlstiAddMDL, tlstiRemoveMDL, tlstiReplaceMDL });
            toolStrip2.Location = new System.Drawing.Point(0, 25);
            toolStrip2.Name = "toolStrip2";
            toolStrip2.Size = new Size(548, 25);
            toolStrip2.TabIndex = 21;
            toolStrip2.Text = "toolStrip2";
            // 
            // tlstiAddMDL
            // 
            tlstiAddMDL.Image = (Image)global::EvviRex.LibraryCreatorXML.Properties.Resources.add;
            tlstiAddMDL.ImageTransparentColor = Color.Magenta;
            tlstiAddMDL.Name = "tlstiAddMDL";
            tlstiAddMDL.Size = new Size(77, 22);
            tlstiAddMDL.Text = "&Add MDL";
            tlstiAddMDL.Click += cmdAdd_Click;
            // 
            // tlstiRemoveMDL
            // 
            tlstiRemoveMDL.Image = (Image)global::EvviRex.LibraryCreatorXML.Properties.Resources.delete;
            tlstiRemoveMDL.ImageTransparentColor = Color.Magenta;
            tlstiRemoveMDL.Name = "tlstiRemoveMDL";
            tlstiRemoveMDL.Size = new Size(98, 22);
            tlstiRemoveMDL.Text = "&Remove MDL";
            tlstiRemoveMDL.Click += cmdRemove_Click;
            // 
            // tlstiReplaceMDL
            // 
            tlstiReplaceMDL.Image = global::EvviRex.LibraryCreatorXML.Properties.Resources.arrow_redo;
            tlstiReplaceMDL.ImageTransparentColor = Color.Magenta;
            tlstiReplaceMDL.Name = "tlstiReplaceMDL";
            tlstiReplaceMDL.Size = new Size(96, 22);
            tlstiReplaceMDL.Text = "Rep&lace MDL";
            tlstiReplaceMDL.Click += cmdReplace_Click;
            // 
            // statusStrip1
            // 
            statusStrip1.Items.AddRange(new ToolStripItem[] { lblVersion });
            statusStrip1.Location = new System.Drawing.Point(0, 357);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new Size(548, 22);
            statusStrip1.TabIndex = 22;
            statusStrip1.Text = "statusStrip1";
            // 
            // lblVersion
            // 
            lblVersion.Name = "lblVersion";
            lblVersion.Size = new Size(26, 17);
            lblVersion.Text = "FSX";
            // 
            // MainForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(548, 379);
            Controls.Add(tvwMDL);
            Controls.Add(statusStrip1);
            Controls.Add(toolStrip2);
            Controls.Add(toolStrip1);
            Controls.Add(toolStripContainer2);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "MainForm";
            Text = "Library Creator XML";
            FormClosing += MainForm_FormClosing;
            Load += MainForm_Load;
            toolStripContainer2.ResumeLayout(false);
            toolStripContainer2.PerformLayout();
            mnuContextObject.ResumeLayout(false);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            toolStrip2.ResumeLayout(false);
            toolStrip2.PerformLayout();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
