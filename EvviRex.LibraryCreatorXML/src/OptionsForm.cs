using System;
using System.Windows.Forms;
using System.IO;
using EvviRex.Utils;
using EvviRex.Object.Writer;

namespace EvviRex.LibraryCreatorXML
{
    public partial class OptionsForm : FormMemory
    {
        /// <summary>
        /// Every change is written to the shared settings as soon as it is made. There is no apply
        /// or cancel step, and Close only closes the form.
        /// </summary>
        public OptionsForm()
        {
            // Must come first: the controls and their event handlers are created here.
            InitializeComponent();

            // Load the settings
            chkRelativePaths.Checked = LibraryCreatorXMLSettings.Default.RelativePaths;
            chkEZSceneryTXT.Checked = LibraryCreatorXMLSettings.Default.AutoCreateEZSceneryTXT;

            // The handlers are already wired, so these assignments raise TextChanged. Each one
            // writes its path back unchanged, and only if that file still exists.
            txtBGLComp9.Text = ObjectWriterSettingsWrapper.FS2004_BGLCompPath;
            txtBGLCompX.Text = ObjectWriterSettingsWrapper.FSX_BGLCompPath;
            txtBGLCompP3D2.Text = ObjectWriterSettingsWrapper.P3Dv2_BGLCompPath;
            txtBGLCompP3D4.Text = ObjectWriterSettingsWrapper.P3Dv4_BGLCompPath;
            txtBGLCompP3D44.Text = ObjectWriterSettingsWrapper.P3Dv44_BGLCompPath;
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void chkRelativePaths_CheckedChanged(object sender, EventArgs e)
        {
            // Written immediately, so the setting follows the box even if the dialog is closed
            // right after.
            LibraryCreatorXMLSettings.Default.RelativePaths = chkRelativePaths.Checked;
        }

        private void chkEZSceneryTXT_CheckedChanged(object sender, EventArgs e)
        {
            LibraryCreatorXMLSettings.Default.AutoCreateEZSceneryTXT = chkEZSceneryTXT.Checked;
        }

        /// <summary>
        /// Runs on every keystroke, so most values seen here are partial paths. Only an existing
        /// file replaces the stored path. The setting keeps the last existing file typed, and
        /// clearing the box never clears it.
        /// </summary>
        private void txtBGLComp9_TextChanged(object sender, EventArgs e)
        {
            // Save the changed setting if the file exists
            if (File.Exists(txtBGLComp9.Text))
            {
                ObjectWriterSettingsWrapper.FS2004_BGLCompPath = txtBGLComp9.Text;
            }
        }

        /// <summary>
        /// Same rule as the FS2004 box: only an existing file replaces the stored FSX path.
        /// </summary>
        private void txtBGLCompX_TextChanged(object sender, EventArgs e)
        {
            // Save the changed setting if the file exists
            if (File.Exists(txtBGLCompX.Text))
            {
                ObjectWriterSettingsWrapper.FSX_BGLCompPath = txtBGLCompX.Text;
            }
        }

        /// <summary>
        /// All five browse buttons follow this pattern. A chosen file only goes into the text box,
        /// and that box's TextChanged handler is what stores it. A cancelled dialog leaves both the
        /// box and the setting untouched.
        /// </summary>
        private void cmdBGLComp9_Click(object sender, EventArgs e)
        {
            // Allow the user to select the BGLComp.exe for FS2004
            using OpenFileDialog fileDialog = new()
            {
                Title = "Select FS2004 BGLComp",
                Filter = "Application (*.exe)|*.exe|All files (*.*)|*.*",
                FilterIndex = 0
            };

            // Check if we have to initialize the directory
            if (txtBGLComp9.Text.Length > 0)
            {
                // Opens at the path currently in the box, which may be a typed path that was never
                // stored.
                fileDialog.InitialDirectory = Path.GetDirectoryName(txtBGLComp9.Text);
                fileDialog.FileName = Path.GetFileName(txtBGLComp9.Text);
            }

            // Display the openfile dialog
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // Set the text box
                txtBGLComp9.Text = fileDialog.FileName;
            }
        }

        private void cmdBGLCompX_Click(object sender, EventArgs e)
        {
            // Allow the user to select the BGLComp.exe for FSX
            using OpenFileDialog fileDialog = new()
            {
                Title = "Select FSX BGLComp",
                Filter = "Application (*.exe)|*.exe|All files (*.*)|*.*",
                FilterIndex = 0
            };

            // Check if we have to initialize the directory
            if (txtBGLCompX.Text.Length > 0)
            {
                fileDialog.InitialDirectory = Path.GetDirectoryName(txtBGLCompX.Text);
                fileDialog.FileName = Path.GetFileName(txtBGLCompX.Text);
            }

            // Display the openfile dialog
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // Set the text box
                txtBGLCompX.Text = fileDialog.FileName;
            }
        }

        private void cmdBGLCompP3D2_Click(object sender, EventArgs e)
        {
            // Allow the user to select the BGLComp.exe for P3D 2.0
            using OpenFileDialog fileDialog = new()
            {
                Title = "Select P3D 2.0 BGLComp",
                Filter = "Application (*.exe)|*.exe|All files (*.*)|*.*",
                FilterIndex = 0
            };

            // Check if we have to initialize the directory
            if (txtBGLCompP3D2.Text.Length > 0)
            {
                fileDialog.InitialDirectory = Path.GetDirectoryName(txtBGLCompP3D2.Text);
                fileDialog.FileName = Path.GetFileName(txtBGLCompP3D2.Text);
            }

            // Display the openfile dialog
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // Set the text box
                txtBGLCompP3D2.Text = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Same rule as the FS2004 box: only an existing file replaces the stored P3D 2.0 path.
        /// </summary>
        private void txtBGLCompP3D2_TextChanged(object sender, EventArgs e)
        {
            // Save the changed setting if the file exists
            if (File.Exists(txtBGLCompP3D2.Text))
            {
                ObjectWriterSettingsWrapper.P3Dv2_BGLCompPath = txtBGLCompP3D2.Text;
            }
        }

        private void cmdBGLCompP3D4_Click(object sender, EventArgs e)
        {
            // Allow the user to select the BGLComp.exe for P3D 4.0
            using OpenFileDialog fileDialog = new()
            {
                Title = "Select P3D 4.0 BGLComp",
                Filter = "Application (*.exe)|*.exe|All files (*.*)|*.*",
                FilterIndex = 0
            };

            // Check if we have to initialize the directory
            if (txtBGLCompP3D4.Text.Length > 0)
            {
                fileDialog.InitialDirectory = Path.GetDirectoryName(txtBGLCompP3D4.Text);
                fileDialog.FileName = Path.GetFileName(txtBGLCompP3D4.Text);
            }

            // Display the openfile dialog
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // Set the text box
                txtBGLCompP3D4.Text = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Same rule as the FS2004 box: only an existing file replaces the stored P3D 4.0 path.
        /// </summary>
        private void txtBGLCompP3D4_TextChanged(object sender, EventArgs e)
        {
            // Save the changed setting if the file exists
            if (File.Exists(txtBGLCompP3D4.Text))
            {
                ObjectWriterSettingsWrapper.P3Dv4_BGLCompPath = txtBGLCompP3D4.Text;
            }
        }

        private void cmdBGLCompP3D44_Click(object sender, EventArgs e)
        {
            // Allow the user to select the BGLComp.exe for P3D 4.4
            using OpenFileDialog fileDialog = new()
            {
                Title = "Select P3D 4.4 BGLComp",
                Filter = "Application (*.exe)|*.exe|All files (*.*)|*.*",
                FilterIndex = 0
            };

            // Check if we have to initialize the directory
            if (txtBGLCompP3D44.Text.Length > 0)
            {
                fileDialog.InitialDirectory = Path.GetDirectoryName(txtBGLCompP3D44.Text);
                fileDialog.FileName = Path.GetFileName(txtBGLCompP3D44.Text);
            }

            // Display the openfile dialog
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // Set the text box
                txtBGLCompP3D44.Text = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Same rule as the FS2004 box: only an existing file replaces the stored P3D 4.4 path.
        /// </summary>
        private void txtBGLCompP3D44_TextChanged(object sender, EventArgs e)
        {
            // Save the changed setting if the file exists
            if (File.Exists(txtBGLCompP3D44.Text))
            {
                ObjectWriterSettingsWrapper.P3Dv44_BGLCompPath = txtBGLCompP3D44.Text;
            }
        }
    }
}
