/*
 * Collects an SCA source file, an XML output path, an MDL folder and an API folder, and passes
 * them with the constructor's reader factory to Sca2XmlConverter.ConvertSCA2XML. The constructor
 * pre-fills both folders from saved settings, and the browse buttons fill the text boxes. Convert
 * checks every path first: valid input runs the conversion and closes with OK, while invalid input
 * keeps the form open with an error message.
 */
using System;
using System.Windows.Forms;
using EvviRex.Object.Reader;
using EvviRex.Utils;

namespace EvviRex.ModelConverterX.UI
{
    public partial class SCAtoXMLConverterForm : FormMemory
    {
        /// <summary>
        /// Kept only so it can be passed to the converter; the form itself never reads it.
        /// </summary>
        readonly ObjectReaderFactory _objectReaderFactory;

        public SCAtoXMLConverterForm(ObjectReaderFactory objectReaderFactory)
        {
            InitializeComponent();
            _objectReaderFactory = objectReaderFactory;

            // The API folder is filled from the last batch file's folder only while that file
            // still exists, so a stale setting leaves the box empty.
            if (System.IO.File.Exists(ModelConverterXUISettings.Default.BatchLastFile))
            {
                txtAPIFolder.Text = System.IO.Path.GetDirectoryName(ModelConverterXUISettings.Default.BatchLastFile);
            }

            txtMDLFolder.Text = ModelConverterXUISettings.Default.BatchOutputFolder;
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void cmdConvert_Click(object sender, EventArgs e)
        {
            // The XML file need not exist yet, only its folder; the SCA file and both folders must
            // already exist.
            if (System.IO.File.Exists(txtScaFile.Text) &&
                System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(txtXmlFile.Text)) &&
                System.IO.Directory.Exists(txtMDLFolder.Text) &&
                System.IO.Directory.Exists(txtAPIFolder.Text))
            {
                Sca2XmlConverter.ConvertSCA2XML(txtScaFile.Text, txtXmlFile.Text, txtMDLFolder.Text, txtAPIFolder.Text, _objectReaderFactory);
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show("Please enter valid input in all fields", "ModelConverterX error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdScaFile_Click(object sender, EventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "SCASM source (*.sca)|*.sca",
                FilterIndex = 0,
                Title = "Select SCASM source file"
            };

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Lower-casing before the replace lets a name ending in ".SCA" match too, so
                // "C:\Scen\Hangar.SCA" becomes the default output "c:\scen\hangar.xml".
                txtScaFile.Text = openFileDialog.FileName.ToLower();
                txtXmlFile.Text = txtScaFile.Text.Replace(".sca", ".xml");
            }
        }

        private void cmdXmlFile_Click(object sender, EventArgs e)
        {
            var openFileDialog = new SaveFileDialog
            {
                Filter = "XML source (*.xml)|*.xml",
                FilterIndex = 0,
                Title = "Select XML output file"
            };

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                txtXmlFile.Text = openFileDialog.FileName.ToLower();
            }
        }

        private void cmdMDLFolder_Click(object sender, EventArgs e)
        {
            var folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = txtMDLFolder.Text;
            // With no new-folder button the user can only pick folders that already exist, which
            // Convert requires anyway.
            folderBrowserDialog.ShowNewFolderButton = false;

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                txtMDLFolder.Text = folderBrowserDialog.SelectedPath;
            }
        }

        private void cmdAPIFolder_Click(object sender, EventArgs e)
        {
            var folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = txtAPIFolder.Text;
            folderBrowserDialog.ShowNewFolderButton = false;

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                txtAPIFolder.Text = folderBrowserDialog.SelectedPath;
            }
        }
    }
}
