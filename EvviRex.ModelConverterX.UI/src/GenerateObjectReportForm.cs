/*
 * Report options live in a GenerateObjectReport instance that the constructor seeds from the
 * designer's control defaults and that each control's change handler keeps in step. Generate then
 * writes the report for the current scenery to the chosen path. The scenery starts as the
 * constructor argument and is swapped whenever the event distributor delivers a scenery change, so
 * registration has to happen in the constructor.
 */
#region

using System;
using System.IO;
using System.Windows.Forms;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Utils;

#endregion

namespace EvviRex.ModelConverterX.UI
{
    /// <summary>
    ///     Generate an object report form.
    /// </summary>
    public partial class GenerateObjectReportForm : FormMemory, IReceiveSceneryChanged
    {
        private readonly GenerateObjectReport _generateObjectReport;
        /// <summary>
        /// Replaced on every scenery change notification; it becomes null when the notified object
        /// is not a Scenery.
        /// </summary>
        private Scenery? _scenery;

        public void OnSceneryChanged(SceneryChangeLevel level, object? scenery)
        {
            // The change level is ignored, so any level of change swaps in the new object.
            _scenery = scenery as Scenery;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="GenerateObjectReportForm" /> class.
        /// </summary>
        public GenerateObjectReportForm(Scenery? scenery) : base(314, 421)
        {
            InitializeComponent();

            // Must follow InitializeComponent, because it reads the control defaults (all four
            // includes on, 512 by 512 image, whole scenery) and the change handlers only fire on
            // later edits.
            _generateObjectReport = new GenerateObjectReport
            {
                ShowAttachedObjects = chkAttachedObjects.Checked,
                ShowImage = chkImage.Checked,
                ShowLod = chkLevelOfDetail.Checked,
                ShowTextures = chkTextures.Checked,
                ImageHeight = Convert.ToInt32(txtHeight.Value),
                ImageWidth = Convert.ToInt32(txtWidth.Value),
                ImageFormat = TextureFormatWrite.PNG,
                EntireScenery = optAllObjectsScenery.Checked
            };

            // Reuses the last file's folder and name with the extension swapped, so
            // C:\models\tower.mdl becomes C:\models\tower.html.
            txtOutputFile.Text = Path.ChangeExtension(ModelConverterXUISettings.Default.LastFile, ".html");

            _scenery = scenery;
            EventDistributor.Instance.RegisterComponent(this);
            // the finalizer below never runs while the distributor holds the form
            Disposed += (_, _) => EventDistributor.Instance.UnRegisterComponent(this);
        }

        ~GenerateObjectReportForm()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }


        private void cmdGenerate_Click(object? sender, EventArgs e)
        {
            // Only the file name of the last file is passed to the report; its folder is dropped.
            var name = Path.GetFileName(ModelConverterXUISettings.Default.LastFile);
            _generateObjectReport.GenerateReport(_scenery, txtOutputFile.Text, name);

            if (chkShowOutput.Checked)
            {
                OpenFileLink.Open(txtOutputFile.Text, "");
            }
        }

        private void txtWidth_ValueChanged(object? sender, EventArgs e)
        {
            // The NumericUpDown clamps its value to 16 through 4096, so the conversion always fits
            // an int.
            _generateObjectReport.ImageWidth = Convert.ToInt32(txtWidth.Value);
        }

        private void txtHeight_ValueChanged(object? sender, EventArgs e)
        {
            _generateObjectReport.ImageHeight = Convert.ToInt32(txtHeight.Value);
        }

        private void cmdBrowse_Click(object? sender, EventArgs e)
        {
            using (var saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Title = "Select output HTML file";
                saveFileDialog.Filter = "HTML file (*.html)|*.html";
                saveFileDialog.FilterIndex = 0;
                // Prefills the dialog with the current path; cancelling leaves the text box
                // unchanged.
                saveFileDialog.FileName = txtOutputFile.Text;

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    txtOutputFile.Text = saveFileDialog.FileName;
                }
            }
        }

        private void chkImage_CheckedChanged(object? sender, EventArgs e)
        {
            _generateObjectReport.ShowImage = chkImage.Checked;
            // Disabling the group greys out the size inputs while no image is included, but the
            // stored width and height are kept.
            grpImage.Enabled = chkImage.Checked;
        }

        private void chkLevelOfDetail_CheckedChanged(object? sender, EventArgs e)
        {
            _generateObjectReport.ShowLod = chkLevelOfDetail.Checked;
        }

        private void chkTextures_CheckedChanged(object? sender, EventArgs e)
        {
            _generateObjectReport.ShowTextures = chkTextures.Checked;
        }

        private void chkAttachedObjects_CheckedChanged(object? sender, EventArgs e)
        {
            _generateObjectReport.ShowAttachedObjects = chkAttachedObjects.Checked;
        }

        private void optCurrentObject_CheckedChanged(object? sender, EventArgs e)
        {
            // Switching options raises CheckedChanged on both radio buttons; this guard ignores
            // the event for the one being unchecked, so only the newly checked button sets
            // EntireScenery.
            if (optCurrentObject.Checked)
            {
                _generateObjectReport.EntireScenery = false;
            }
        }

        private void optAllObjectsScenery_CheckedChanged(object? sender, EventArgs e)
        {
            if (optAllObjectsScenery.Checked)
            {
                _generateObjectReport.EntireScenery = true;
            }
        }
    }
}
