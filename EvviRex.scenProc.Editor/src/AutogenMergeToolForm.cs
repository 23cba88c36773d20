/*
 * Provides a dialog that collects input folders and an output folder and hands them to
 * MergeFolders, which can also be called without the form. Merging decodes every .agn file that
 * shares a name across the folders into one tile and re-encodes it into the output folder. The
 * status label then shows how many files were written.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvviRex.Autogen;
using EvviRex.Utils.FS;

namespace EvviRex.scenProc.Editor
{
    /// <summary>
    /// Merges the autogen tiles of several folders: the objects of all .agn files with the same
    /// name are written together into one file of that name in the output folder.
    /// </summary>
    public class AutogenMergeToolForm : Form
    {
        private ListBox lstFolders;
        private Button cmdAddFolder;
        private Button cmdRemoveFolder;
        private TextBox txtOutputFolder;
        private Button cmdOutputFolder;
        private Button cmdMerge;
        private Label lblStatus;

        public AutogenMergeToolForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Decodes each tile name found in any input folder from every folder holding it, joins the
        /// objects and encodes the result in the format of the first file (AGN 9 or AGNX).
        /// Returns the number of tiles written.
        /// </summary>
        public static int MergeFolders(string[] inputFolders, string outputFolder)
        {
            var decoder = new AgnDecoder();
            // Names are gathered from every folder and collapsed ignoring case, so "Tile.agn" in
            // one folder and "tile.agn" in another count as one tile.
            var names = inputFolders.SelectMany(f => Directory.GetFiles(f, "*.agn"))
                .Select(Path.GetFileName).Distinct(StringComparer.OrdinalIgnoreCase);
            int written = 0;
            foreach (string name in names)
            {
                // The first folder in list order that holds the name supplies the tile, and the
                // objects of later ones are added to it. With folders A and B both holding x.agn
                // and only B holding y.agn, x is A's tile plus B's objects and y is B's alone.
                AgnTile merged = null;
                foreach (string folder in inputFolders)
                {
                    string file = Path.Combine(folder, name);
                    if (!File.Exists(file))
                        continue;
                    AgnTile tile = decoder.Decode(file);
                    if (merged == null)
                        merged = tile;
                    else
                        merged.InsertObjectsFrom(tile);
                }
                // An FS2004 tile goes to the AGN 9 encoder and any other version to the AGNX
                // encoder, and only encodes that return true are counted.
                bool ok = merged.FsVersion == FsVersion.FS2004
                    ? new AgnEncoder9().Encode(merged, outputFolder)
                    : new AgnEncoderX().Encode(merged, outputFolder);
                if (ok)
                    written++;
            }
            return written;
        }

        private void CmdAddFolderClick(object sender, EventArgs e)
        {
            using var dialog = new FolderBrowserDialog { Description = "Select folder with AGN files" };
            // A folder already in the list is not added again, compared as exact text.
            if (dialog.ShowDialog() == DialogResult.OK && !lstFolders.Items.Contains(dialog.SelectedPath))
                lstFolders.Items.Add(dialog.SelectedPath);
        }

        private void CmdRemoveFolderClick(object sender, EventArgs e)
        {
            if (lstFolders.SelectedIndex >= 0)
                lstFolders.Items.RemoveAt(lstFolders.SelectedIndex);
        }

        private void CmdOutputFolderClick(object sender, EventArgs e)
        {
            using var dialog = new FolderBrowserDialog { Description = "Select output folder", SelectedPath = txtOutputFolder.Text };
            if (dialog.ShowDialog() == DialogResult.OK)
                txtOutputFolder.Text = dialog.SelectedPath;
        }

        private void CmdMergeClick(object sender, EventArgs e)
        {
            if (lstFolders.Items.Count == 0 || !Directory.Exists(txtOutputFolder.Text))
            {
                MessageBox.Show("Select at least one input folder and an existing output folder.", "Autogen Merge Tool",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The wait cursor stays until MergeFolders returns, because the merge runs on the UI
            // thread.
            Cursor.Current = Cursors.WaitCursor;
            int count = MergeFolders(lstFolders.Items.Cast<string>().ToArray(), txtOutputFolder.Text);
            Cursor.Current = Cursors.Default;
            lblStatus.Text = $"{count} AGN files written";
        }

        private void InitializeComponent()
        {
            lstFolders = new ListBox { Location = new Point(12, 12), Size = new Size(360, 120) };
            cmdAddFolder = new Button { Location = new Point(380, 12), Size = new Size(90, 23), Text = "Add..." };
            cmdRemoveFolder = new Button { Location = new Point(380, 41), Size = new Size(90, 23), Text = "Remove" };
            txtOutputFolder = new TextBox { Location = new Point(12, 142), Size = new Size(360, 20) };
            cmdOutputFolder = new Button { Location = new Point(380, 140), Size = new Size(90, 23), Text = "Output..." };
            cmdMerge = new Button { Location = new Point(380, 175), Size = new Size(90, 23), Text = "Merge" };
            lblStatus = new Label { Location = new Point(12, 180), Size = new Size(360, 20) };
            cmdAddFolder.Click += CmdAddFolderClick;
            cmdRemoveFolder.Click += CmdRemoveFolderClick;
            cmdOutputFolder.Click += CmdOutputFolderClick;
            cmdMerge.Click += CmdMergeClick;
            ClientSize = new Size(482, 210);
            Controls.AddRange(new Control[] { lstFolders, cmdAddFolder, cmdRemoveFolder, txtOutputFolder, cmdOutputFolder, cmdMerge, lblStatus });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Name = "AutogenMergeToolForm";
            Text = "Autogen Merge Tool";
        }
    }
}
