/*
 * Runs a one-shot model-to-scenery conversion as a dialog that publishes events and leaves the
 * actual work to whichever components receive them. Browsing for an input file raises a clear and
 * then an import; the resulting scenery notification comes back through OnSceneryChanged, which
 * stores the scenery and fills the input and name boxes. Convert runs these steps in order:
 * validate, check writer settings, remember the folder, create subfolders, optionally merge
 * textures, raise texture conversion, raise scenery export, and finally report the changed object.
 * The form registers with the EventDistributor singleton in its constructor and unregisters when
 * closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Object.Writer;
using EvviRex.Texture.Object;
using EvviRex.Texture.Writer;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using ConvertTextures = EvviRex.Interfaces.Events.ConvertTextures;
using ObjectChanged = EvviRex.Interfaces.Events.ObjectChanged;
using Scenery = EvviRex.Object.DataModel.Scenery;

namespace EvviRex.ModelConverterX.UI {
    public partial class ConvertWizardForm : FormMemory, ITransmitImportObjects, ITransmitExportScenery, IReceiveSceneryChanged,
                                     ITransmitObjectChanged, ITransmitConvertTextures {
        /// <summary>
        /// Last scenery received with a non-null active model; it is null until the first such
        /// notification. An empty notification clears the text boxes but keeps this reference.
        /// </summary>
        private Scenery _scenery;
        /// <summary>
        /// Shared with BglXWriter in CheckSettings and with DrawcallMinimizer in
        /// MinimizeTextureAmount.
        /// </summary>
        private readonly ITextureCache _textureCache;
        /// <summary>
        /// Passed to the open-file dialog helper to decide which model files can be picked.
        /// </summary>
        private readonly IReaderWriterInfo _objectReaderInfo;

        public event ImportObjects ImportObjects;
        public event ExportScenery ExportScenery;
        public event ObjectChanged ObjectChanged;
        public event ConvertTextures ConvertTextures;

        /// <summary>
        /// Wraps the single path in a list because the ImportObjects event carries a list of file
        /// names.
        /// </summary>
        private void RaiseImportObject(string filename) {
            var l = new List<string> { filename };
            ImportObjects?.Invoke(l);
        }

        private void RaiseExportScenery(ExporterParametersScenery param) {
            ExportScenery?.Invoke(param);
        }

        /// <summary>
        /// Passes this form as the source argument together with the level, the object and the
        /// description.
        /// </summary>
        private void RaiseObjectChanged(ObjectChangeLevel level, ObjectModel obj, string changeDescription) {
            ObjectChanged?.Invoke(level, obj, this, changeDescription);
        }

        /// <summary>
        /// Any texture name starting with "texture" (case-insensitive) ticks the prefix box, so
        /// "Texture_roof.dds" ticks it and "roof.dds" leaves it alone. The box is never unticked
        /// here, so a tick from an earlier model stays.
        /// </summary>
        public void OnSceneryChanged(SceneryChangeLevel level, object scenery) {
            if (scenery != null && ((Scenery)scenery).ActiveObjectModel != null) {
                _scenery = (Scenery)scenery;
                txtInput.Text = _scenery.ActiveObjectModel.FilePath;
                txtOutputName.Text = _scenery.ActiveObjectModel.Name;
                foreach (var s in _scenery.ActiveObjectModel.TextureList) {
                    if (s.StartsWith("texture", StringComparison.OrdinalIgnoreCase)) {
                        chkPrefixTextureNames.Checked = true;
                    }
                }
            }
            else {
                txtInput.Text = "";
                txtOutputName.Text = "";
            }
        }

        /// <summary>
        /// InitializeComponent must run before SetupOptions, which writes into the controls.
        /// Registration comes last, once the controls are ready for incoming notifications.
        /// </summary>
        public ConvertWizardForm(ITextureCache textureCache, IReaderWriterInfo objectReaderInfo,
                                 IReaderWriterInfo sceneryWriterInfo) : base(357, 643) {
            InitializeComponent();
            _textureCache = textureCache;
            _objectReaderInfo = objectReaderInfo;
            SetupOptions();
            EventDistributor.Instance.RegisterComponent(this);
        }

        /// <summary>
        /// Checks the preferred version's radio button only when that version's install folder
        /// exists, and sets the output to "&lt;install&gt;\Addon scenery" without checking that
        /// subfolder. Otherwise the designer default (FSX checked, empty folder) stays.
        /// </summary>
        private void SetupOptions() {
            if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.FSX &&
                Directory.Exists(FsUtilsSettingsWrapper.FsxPath)) {
                optFSX.Checked = true;
                txtOutputFolder.Text = FsUtilsSettingsWrapper.FsxPath + "\\Addon scenery";
            }
            else if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3D &&
                     Directory.Exists(FsUtilsSettingsWrapper.P3DPath)) {
                optP3Dv1.Checked = true;
                txtOutputFolder.Text = FsUtilsSettingsWrapper.P3DPath + "\\Addon scenery";
            }
            else if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv2 &&
                     Directory.Exists(FsUtilsSettingsWrapper.P3Dv2Path)) {
                optP3Dv2.Checked = true;
                txtOutputFolder.Text = FsUtilsSettingsWrapper.P3Dv2Path + "\\Addon scenery";
            }
            else if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv3 &&
                     Directory.Exists(FsUtilsSettingsWrapper.P3Dv3Path)) {
                optP3Dv3.Checked = true;
                txtOutputFolder.Text = FsUtilsSettingsWrapper.P3Dv3Path + "\\Addon scenery";
            }
            else if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv4 &&
                     Directory.Exists(FsUtilsSettingsWrapper.P3Dv4Path)) {
                optP3Dv4.Checked = true;
                txtOutputFolder.Text = FsUtilsSettingsWrapper.P3Dv4Path + "\\Addon scenery";
            }
            else if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv44 &&
                     Directory.Exists(FsUtilsSettingsWrapper.P3Dv4Path)) {
                optP3Dv44.Checked = true;
                txtOutputFolder.Text = FsUtilsSettingsWrapper.P3Dv4Path + "\\Addon scenery";
            }
            else if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv5 &&
                     Directory.Exists(FsUtilsSettingsWrapper.P3Dv5Path)) {
                optP3Dv44.Checked = true;
                txtOutputFolder.Text = FsUtilsSettingsWrapper.P3Dv5Path + "\\Addon scenery";
            }
            else if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv6 &&
                     Directory.Exists(FsUtilsSettingsWrapper.P3Dv6Path)) {
                optP3Dv44.Checked = true;
                txtOutputFolder.Text = FsUtilsSettingsWrapper.P3Dv6Path + "\\Addon scenery";
            }
            else if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.FS2004 &&
                     Directory.Exists(FsUtilsSettingsWrapper.Fs2004Path)) {
                optFS2004.Checked = true;
                txtOutputFolder.Text = FsUtilsSettingsWrapper.Fs2004Path + "\\Addon scenery";
            }
            // The last wizard folder overrides the install default when it still exists. Trim is
            // used only for the existence test; the untrimmed value is what gets assigned.
            if (Directory.Exists(ModelConverterXUISettings.Default.LastWizardOutputFolder.Trim())) {
                txtOutputFolder.Text = ModelConverterXUISettings.Default.LastWizardOutputFolder;
            }

            // Items are boxed ints, so setting SelectedItem to 1024 matches by value.
            // MinimizeTextureAmount reads the selection back with Convert.ToInt32.
            cmbTextureSize.Items.Clear();
            cmbTextureSize.Items.Add(128);
            cmbTextureSize.Items.Add(256);
            cmbTextureSize.Items.Add(512);
            cmbTextureSize.Items.Add(1024);
            cmbTextureSize.Items.Add(2048);
            cmbTextureSize.Items.Add(4096);
            cmbTextureSize.SelectedItem = 1024;
        }

        private void cmdInputBrowse_Click(object sender, EventArgs e) {
            var selectedFile = OpenFileDialogOptions.SelectFileToImport(_objectReaderInfo);
            if (selectedFile != null) {
                txtInput.Text = selectedFile;
                // Clearing before importing means receivers drop the previous model before the new
                // file arrives.
                RaiseObjectChanged(ObjectChangeLevel.Clear, null, "Clear object");
                RaiseImportObject(selectedFile);
            }
        }

        /// <summary>
        /// Nothing is stored or written unless both checks pass. The subfolders are created before
        /// any texture or BGL output targets them. Minimizing runs on the active model before its
        /// textures are converted and the scenery is exported. The change notification is raised
        /// only after both events have been raised.
        /// </summary>
        private void cmdConvert_Click(object sender, EventArgs e) {
            if (ValidateInput()) {
                if (CheckSettings()) {
                    ModelConverterXUISettings.Default.LastWizardOutputFolder = txtOutputFolder.Text;
                    EnsureFoldersExist(txtOutputFolder.Text);
                    MinimizeTextureAmount();
                    ConvertObjectTextures();
                    ConvertObject();
                    RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _scenery.ActiveObjectModel,
                                       "Convert and place object");
                }
            }
        }

        /// <summary>
        /// Child folder names are lower-cased before comparing, so an existing "Scenery" or
        /// "TEXTURE" counts as present. Only missing ones are created; for example, a folder
        /// holding just "Scenery" gains only "texture".
        /// </summary>
        private static void EnsureFoldersExist(string outputDir) {
            var options = Directory.GetDirectories(outputDir);
            var list = new List<string>();
            foreach (var option in options) {
                list.Add(Path.GetFileName(option)!.ToLower());
            }
            if (!list.Contains("scenery")) {
                Directory.CreateDirectory(outputDir + "\\scenery");
            }
            if (!list.Contains("texture")) {
                Directory.CreateDirectory(outputDir + "\\texture");
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which shows a warning. A name of only
        /// spaces passes the length test.
        /// </summary>
        private bool ValidateInput() {
            if (_scenery?.ActiveObjectModel == null) {
                MessageBox.Show("You need to load an object first", Application.ProductName, MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return false;
            }
            if (!Directory.Exists(txtOutputFolder.Text)) {
                MessageBox.Show("Please select an output folder first", Application.ProductName, MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return false;
            }
            if (txtOutputName.Text.Length == 0) {
                MessageBox.Show("Please enter an output name first", Application.ProductName, MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps the checked radio button to a writer format. FSX, P3D v1 and any button without its
        /// own branch fall through to BGL_X.
        /// </summary>
        private bool CheckSettings() {
            var writer = new BglXWriter(_textureCache);
            if (optFS2004.Checked) {
                return writer.CheckSettingsCorrectForUsage(true, ShortFormat.BGL_9);
            }
            if (optP3Dv2.Checked || optP3Dv3.Checked) {
                return writer.CheckSettingsCorrectForUsage(true, ShortFormat.BGL_P2);
            }
            if (optP3Dv4.Checked) {
                return writer.CheckSettingsCorrectForUsage(true, ShortFormat.BGL_P4);
            }
            if (optP3Dv44.Checked) {
                return writer.CheckSettingsCorrectForUsage(true, ShortFormat.BGL_P44);
            }
            return writer.CheckSettingsCorrectForUsage(true, ShortFormat.BGL_X);
        }

        /// <summary>
        /// For folder "D:\Out" and name "Hangar", this writes "D:\Out\scenery\Hangar.bgl". The
        /// format choice mirrors CheckSettings, so the checked format is the one exported.
        /// </summary>
        private void ConvertObject() {
            var fileName = txtOutputFolder.Text + "\\scenery\\" + txtOutputName.Text + ".bgl";
            ShortFormat format;
            if (optFSX.Checked || optP3Dv1.Checked) {
                format = ShortFormat.BGL_X;
            }
            else if (optP3Dv2.Checked || optP3Dv3.Checked) {
                format = ShortFormat.BGL_P2;
            }
            else if (optP3Dv4.Checked) {
                format = ShortFormat.BGL_P4;
            }
            else if (optP3Dv44.Checked) {
                format = ShortFormat.BGL_P44;
            }
            else {
                format = ShortFormat.BGL_X;
            }
            // The placement flags are written onto the shared scenery before the export event, so
            // receivers see the current checkbox states.
            _scenery.ActiveObjectPlacement.NoAutogenSuppresion = chkNoAutogenSuppression.Checked;
            _scenery.ActiveObjectPlacement.NoCrash = chkNoCrash.Checked;
            var p = new ExporterParametersScenery {
                                                      FileName = fileName,
                                                      Format = format,
                                                      Scenery = _scenery
                                                  };
            RaiseExportScenery(p);
        }

        private TextureFormatWrite GetTexFormat() {
            var texFormat = optFS2004.Checked ? TextureFormatWrite.DXTBMP : TextureFormatWrite.DXTBMP;
            return texFormat;
        }

        /// <summary>
        /// Textures go into the texture subfolder that EnsureFoldersExist guarantees. The output
        /// name is passed as the prefix override alongside the prefix and overwrite flags.
        /// </summary>
        private void ConvertObjectTextures() {
            var pT = new ConvertTexturesParameters {
                ObjectModel = _scenery.ActiveObjectModel,
                OutputPath = GetTextureFolder(),
                TextureFormat = GetTexFormat(),
                PrefixWithModelName = chkPrefixTextureNames.Checked,
                OverwritePrefixName = txtOutputName.Text,
                OverwriteExistingTextures = chkOverwriteExistingTextures.Checked
            };
            ConvertTextures?.Invoke(pT);
        }

        private string GetTextureFolder() {
            return txtOutputFolder.Text + "\\texture";
        }

        /// <summary>
        /// Does nothing unless the minimize box is ticked. The combo value gives a square size cap,
        /// so selecting 2048 gives TextureSize(2048, 2048).
        /// </summary>
        private void MinimizeTextureAmount() {
            if (chkMinimizeAmountTextures.Checked) {
                var drawCallMinimizer = new DrawcallMinimizer(_scenery.ActiveObjectModel, _textureCache,
                                                              new AllTextureWriter());
                var sOutputPath = GetTextureFolder();
                var format = GetTexFormat();
                var tmp = Convert.ToInt32(cmbTextureSize.SelectedItem);
                var maxSize = new TextureSize(tmp, tmp);
                drawCallMinimizer.MinimizeDrawcalls(sOutputPath, txtOutputName.Text, false, format, maxSize, true, 0,
                                                    false, null, false);
            }
        }

        /// <summary>
        /// The dialog opens at the last wizard folder when that folder still exists. Cancelling
        /// leaves the text box unchanged, and the using block disposes the dialog either way.
        /// </summary>
        private void cmdOutputBrowse_Click(object sender, EventArgs e) {
            using (var folderBrowserDialog = new FolderBrowserDialog()) {
                if (Directory.Exists(ModelConverterXUISettings.Default.LastWizardOutputFolder.Trim())) {
                    folderBrowserDialog.SelectedPath = ModelConverterXUISettings.Default.LastWizardOutputFolder;
                }
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK) {
                    txtOutputFolder.Text = folderBrowserDialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Pairs with the registration in the constructor, so the closed form is no longer
        /// registered with the distributor.
        /// </summary>
        private void ConvertWizardForm_FormClosing(object sender, FormClosingEventArgs e) {
            EventDistributor.Instance.UnRegisterComponent(this);
        }
    }
}
