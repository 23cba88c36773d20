/*
 * Collects input model files, a chain of batch operators and output options, copies them into one
 * BatchConverter, and runs it when Process is clicked. The file and operator list boxes take their
 * items from the converter's Files and Operators collections, so adding and removing goes through
 * the converter and the form only refreshes button states afterwards. Last folders, last file and
 * reader filter are kept in ModelConverterXUISettings. The whole setup can be saved to and loaded
 * from an .mbc file. The form registers with EventDistributor when built and unregisters itself
 * and the converter when closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.Processor;
using EvviRex.Utils;

namespace EvviRex.ModelConverterX.UI
{
    public partial class BatchConvertForm : FormMemory
    {
        /// <summary>
        /// Builds operator instances for the add menu and for new operators; it is also passed to
        /// the XML serializer when saving and loading.
        /// </summary>
        private readonly BatchOperatorFactory _batchOperatorFactory;
        /// <summary>
        /// Maps a display name to an operator type. The names become menu text and the types are
        /// stored in each menu item's Tag.
        /// </summary>
        private Dictionary<string, Type> _availableBatchOperators = new();

        private readonly IReaderWriterInfo _objectReaderInfo;
        private readonly IReaderWriterInfo _objectWriterInfo;
        private readonly IReaderWriterInfo _sceneryWriterInfo;
        private readonly BatchConverter _batchConverter;

        /// <summary>
        /// Fields are set before InitializeComponent, and binding and setup follow it because they
        /// need the controls. SetOutputMode reads the designer defaults (Export files checked,
        /// objects selected), so the converter starts in Objects mode.
        /// </summary>
        public BatchConvertForm(ITextureCache textureCache, ITextureWriter textureWriter,
            IReaderWriterInfo objectReaderInfo, IReaderWriterInfo objectWriterInfo, IReaderWriterInfo sceneryWriterInfo,
            IRendererState rendererState)
        {
            _batchOperatorFactory = new BatchOperatorFactory(textureCache, textureWriter, rendererState);
            _objectReaderInfo = objectReaderInfo;
            _objectWriterInfo = objectWriterInfo;
            _sceneryWriterInfo = sceneryWriterInfo;
            _batchConverter = new BatchConverter(textureCache);
            InitializeComponent();

            lstFiles.DataSource = _batchConverter.Files;
            lstOperator.DataSource = _batchConverter.Operators;

            FillWriters();
            InitOperators();
            UpdateButtons();
            SetOutputMode();

            // Paired with the UnRegisterComponent call in BatchConvertForm_FormClosing.
            EventDistributor.Instance.RegisterComponent(this);
        }

        private void InitOperators()
        {
            _availableBatchOperators = _batchOperatorFactory.GetAvailableOperators();
            UpdateOperatorContextMenu();
        }

        /// <summary>
        /// Rebuilds the whole add-operator menu. It creates a throwaway operator per type only to
        /// read AllowMultipleInstances, and disables a type that allows one instance once the
        /// converter already holds it. Called after each add and remove so the enabled states stay
        /// current.
        /// </summary>
        private void UpdateOperatorContextMenu()
        {
            var contextMenu = new ContextMenuStrip();
            foreach (var item in _availableBatchOperators)
            {
                var type = item.Value;
                var batchOperator = _batchOperatorFactory.GetBatchOperator(type);
                var toolStripItem = new ToolStripMenuItem();
                toolStripItem.Text = item.Key;
                toolStripItem.Tag = type;
                toolStripItem.Enabled = true;
                if (!batchOperator.AllowMultipleInstances && _batchConverter.ContainsOperator(type))
                {
                    toolStripItem.Enabled = false;
                }
                toolStripItem.Click += OnContextMenuClick;
                contextMenu.Items.Add(toolStripItem);
            }
            cmdAddOperator.ContextMenuStrip = contextMenu;
        }

        /// <summary>
        /// The item's Tag holds the operator type, so each click makes a fresh instance from the
        /// factory. The menu is rebuilt afterwards so a single-instance type becomes disabled.
        /// </summary>
        private void OnContextMenuClick(object? sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem item)
            {
                BatchOperator batchOperator =
                    _batchOperatorFactory.GetBatchOperator(item.Tag as Type);
                _batchConverter.AddOperator(batchOperator);

                UpdateOperatorContextMenu();
            }
        }

        /// <summary>
        /// The else branch also runs when objects is selected but there is no object writer info,
        /// so scenery writers are listed then. SetBatchConverterOptions later uses the combo index
        /// to read GetShortFormats and GetExtensions of the same info, so all three lists are
        /// matched by position.
        /// </summary>
        private void FillWriters()
        {
            cmbExporter.Items.Clear();

            if (optObjects.Checked && _objectWriterInfo != null)
            {
                foreach (var typeString in _objectWriterInfo.GetDescriptionExtensionStrings())
                {
                    cmbExporter.Items.Add(typeString);
                }
                cmbExporter.SelectedIndex = 0;
            }
            else if (_sceneryWriterInfo != null)
            {
                foreach (var typeString in _sceneryWriterInfo.GetDescriptionExtensionStrings())
                {
                    cmbExporter.Items.Add(typeString);
                }
                cmbExporter.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Shows only the first failing check. The folder is checked only when exporting is on, but
        /// at least one input file is always needed.
        /// </summary>
        private bool ValidateInput()
        {
            if (chkExportFiles.Checked && !Directory.Exists(txtOutputFolder.Text))
            {
                MessageBox.Show("Please enter a valid output folder first", Application.ProductName, MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }

            if (lstFiles.Items.Count == 0)
            {
                MessageBox.Show("Please select some input files first", Application.ProductName, MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Opens at the last saved folder and stores the choice in both the text box and the
        /// settings.
        /// </summary>
        private void cmdFolderSelect_Click(object sender, EventArgs e)
        {
            using var folderBrowser = new FolderBrowserDialog();
            folderBrowser.SelectedPath = ModelConverterXUISettings.Default.BatchOutputFolder;
            if (folderBrowser.ShowDialog() == DialogResult.OK)
            {
                txtOutputFolder.Text = folderBrowser.SelectedPath;
                ModelConverterXUISettings.Default.BatchOutputFolder = folderBrowser.SelectedPath;
            }
        }

        private void cmdClear_Click(object sender, EventArgs e)
        {
            _batchConverter.ClearFiles();
            UpdateButtons();
        }

        private void cmdRemove_Click(object sender, EventArgs e)
        {
            // UpdateButtons enables Remove only when SelectedIndex is not -1.
            _batchConverter.RemoveFile(lstFiles.SelectedIndex);
            UpdateButtons();
        }

        private void cmdAdd_Click(object sender, EventArgs e)
        {
            string[]? batchConvertFiles = SelectBatchConvertFiles();

            if (batchConvertFiles != null)
            {
                _batchConverter.AddFiles(batchConvertFiles);
                UpdateButtons();
            }
        }

        /// <summary>
        /// Enabled states are not bound to the lists, so this must be called after each change to
        /// files, operators or selection.
        /// </summary>
        private void UpdateButtons()
        {
            cmdClear.Enabled = lstFiles.Items.Count > 0;
            cmdRemove.Enabled = lstFiles.SelectedIndex != -1;
            cmdRemoveOperator.Enabled = lstOperator.SelectedIndex != -1;
        }

        /// <summary>
        /// OpenFileDialog.FilterIndex counts from 1 and the setting counts from 0. For example, a
        /// stored 0 selects the first filter, and picking the third filter stores 2. The first
        /// selected file is remembered so the next dialog opens in its folder. Returns null when
        /// the dialog is cancelled.
        /// </summary>
        private string[]? SelectBatchConvertFiles()
        {
            using var dialog = new OpenFileDialog();
            dialog.Filter = _objectReaderInfo.GetFilterString();
            dialog.FilterIndex = ModelConverterXUISettings.Default.LastReaderIndex + 1;
            dialog.Multiselect = true;
            if (File.Exists(ModelConverterXUISettings.Default.BatchLastFile))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(ModelConverterXUISettings.Default.BatchLastFile);
            }

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                ModelConverterXUISettings.Default.BatchLastFile = dialog.FileNames[0];
                ModelConverterXUISettings.Default.LastReaderIndex = dialog.FilterIndex - 1;
                return dialog.FileNames;
            }

            return null;
        }

        private void lstFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Reads Items[0], so it is only called after ValidateInput has confirmed at least one
        /// file.
        /// </summary>
        private void StoreSettings()
        {
            ModelConverterXUISettings.Default.BatchOutputFolder = txtOutputFolder.Text;
            ModelConverterXUISettings.Default.BatchLastFile = lstFiles.Items[0].ToString();
        }

        /// <summary>
        /// Order: validate, remember settings, copy UI choices into the converter, then run.
        /// </summary>
        private void cmdProcess_Click(object sender, EventArgs e)
        {
            if (ValidateInput())
            {
                StoreSettings();
                SetBatchConverterOptions();
                _batchConverter.Process();
            }
        }

        /// <summary>
        /// Format and extension come from the same writer info at the same combo index. For
        /// example, with objects selected and index 2, both take the third entry of the object
        /// writer lists.
        /// </summary>
        private void SetBatchConverterOptions()
        {
            _batchConverter.Format = optObjects.Checked
                ? _objectWriterInfo.GetShortFormats()[cmbExporter.SelectedIndex]
                : _sceneryWriterInfo.GetShortFormats()[cmbExporter.SelectedIndex];
            _batchConverter.OutputFolder = txtOutputFolder.Text;
            _batchConverter.SaveLog = chkSaveLog.Checked;
            _batchConverter.ExporterExtension = optObjects.Checked
                ? _objectWriterInfo.GetExtensions()[cmbExporter.SelectedIndex]
                : _sceneryWriterInfo.GetExtensions()[cmbExporter.SelectedIndex];
        }

        private void lstOperator_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The property grid edits the selected operator instance directly, so changes apply to
            // the converter's operator.
            pgdOperator.SelectedObject = lstOperator.SelectedItem;
            UpdateButtons();
        }

        private void cmdAddOperator_Click(object sender, EventArgs e)
        {
            // Shows the add menu just below the button's bottom-left corner.
            cmdAddOperator.ContextMenuStrip.Show(cmdAddOperator, new(0, cmdAddOperator.Height));
        }

        private void cmdRemoveOperator_Click(object sender, EventArgs e)
        {
            _batchConverter.RemoveOperator(lstOperator.SelectedIndex);
            // Rebuilding the menu lets a removed single-instance type be added again.
            UpdateOperatorContextMenu();
            UpdateButtons();
        }

        private void BatchConvertForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            EventDistributor.Instance.UnRegisterComponent(this);
            EventDistributor.Instance.UnRegisterComponent(_batchConverter);
        }

        /// <summary>
        /// Shared by both radio buttons, so a switch raises it for the one being cleared and the
        /// one being set. Refilling the list resets the writer selection to the first entry.
        /// </summary>
        private void optObjectScenery_CheckedChanged(object sender, EventArgs e)
        {
            SetOutputMode();
            FillWriters();
        }

        private void SetOutputMode()
        {
            if (!chkExportFiles.Checked)
            {
                _batchConverter.OutputMode = BatchOutputMode.None;
            }
            else if (optObjects.Checked)
            {
                _batchConverter.OutputMode = BatchOutputMode.Objects;
            }
            else
            {
                _batchConverter.OutputMode = BatchOutputMode.Scenery;
            }
        }

        /// <summary>
        /// Options are pushed into the converter first so the saved file matches what the form
        /// currently shows.
        /// </summary>
        private void cmdSave_Click(object sender, EventArgs e)
        {
            using var fileDialog = new SaveFileDialog();
            fileDialog.Title = "Save batch convert settings";
            fileDialog.Filter = "Batch convert settings (*.mbc)|*.mbc";
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                SetBatchConverterOptions();
                var serializer = new BatchConverterXmlSerializer(_batchOperatorFactory);
                serializer.Save(_batchConverter, fileDialog.FileName);
            }
        }

        private void cmdLoad_Click(object sender, EventArgs e)
        {
            using var fileDialog = new OpenFileDialog();
            fileDialog.Title = "Load batch convert settings";
            fileDialog.Filter = "Batch convert settings (*.mbc)|*.mbc";
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                var serializer = new BatchConverterXmlSerializer(_batchOperatorFactory);
                // Loads into the existing converter, so the bound lists keep their collections.
                serializer.Load(fileDialog.FileName, _batchConverter);
                UpdateFromBatchConverterOptions();
            }
        }

        /// <summary>
        /// Setting the check boxes and radio buttons raises their CheckedChanged handlers, which
        /// reset the output mode and refill the writer list for the loaded mode. Only then is the
        /// saved format's index applied.
        /// </summary>
        private void UpdateFromBatchConverterOptions()
        {
            if (_batchConverter.OutputMode == BatchOutputMode.None)
            {
                chkExportFiles.Checked = false;
            }
            else if (_batchConverter.OutputMode == BatchOutputMode.Objects)
            {
                chkExportFiles.Checked = true;
                optObjects.Checked = true;
            }
            else
            {
                chkExportFiles.Checked = true;
                optScenery.Checked = true;
            }

            cmbExporter.SelectedIndex = optObjects.Checked
                ? _objectWriterInfo.GetShortFormats().IndexOf(_batchConverter.Format)
                : _sceneryWriterInfo.GetShortFormats().IndexOf(_batchConverter.Format);
            txtOutputFolder.Text = _batchConverter.OutputFolder;
        }

        /// <summary>
        /// With exporting off, the mode becomes None, the output controls are disabled and
        /// ValidateInput skips the folder check.
        /// </summary>
        private void chkExportFiles_CheckedChanged(object sender, EventArgs e)
        {
            SetOutputMode();
            optScenery.Enabled = chkExportFiles.Checked;
            optObjects.Enabled = chkExportFiles.Checked;
            txtOutputFolder.Enabled = chkExportFiles.Checked;
            cmdFolderSelect.Enabled = chkExportFiles.Checked;
            cmbExporter.Enabled = chkExportFiles.Checked;
        }

        /// <summary>
        /// FileDrop data is the array of dropped paths, and each one is added to the converter.
        /// </summary>
        private void lstFiles_DragDrop(object sender, DragEventArgs e)
        {
            Array a = (Array)e.Data.GetData(DataFormats.FileDrop);
            foreach (string val in a)
            {
                _batchConverter.AddFile(val);
            }

            UpdateButtons();
        }

        private void lstFiles_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted and shown with the copy cursor. Other data is refused.
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }
    }
}
