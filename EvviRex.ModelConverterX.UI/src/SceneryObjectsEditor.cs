/*
 * A tool window that lists the object models of a scenery. In it the user picks the active object,
 * merges other scenery files in, removes an object, or replaces one with an object read from a
 * file. It registers with the event distributor on construction and unregisters when closing.
 * Scenery or object changes from other components rebuild the list. Its own actions raise an
 * object-changed event with itself as sender, then a scenery-changed event. List rows are matched
 * to SortedObjectModelList by position, so the list is always filled in that order.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System;
using System.IO;
using System.Windows.Forms;

namespace EvviRex.ModelConverterX.UI
{
    public class SceneryObjectsEditor : FormMemory, ITransmitObjectChanged, IReceiveSceneryChanged, IReceiveObjectChanged, ITransmitSceneryChanged, IReceiveLoadPreviewState
    {
        /// <summary>
        /// Replaced on every scenery-changed event and may end up null, which UpdateList shows as
        /// an empty list.
        /// </summary>
        private Scenery _currentScenery;
        private readonly IAllObjectReader _allReader;
        private readonly IReaderWriterInfo _objectReaderInfo;
        /// <summary>
        /// True while a preview loads; the list and every button are disabled meanwhile.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Remembers whether the list had focus before it was disabled, so focus can be given back
        /// once loading ends.
        /// </summary>
        private bool _listFocus;

        private ListView lstObjects;
        private ToolStrip toolStrip1;
        private ToolStripButton cmdMerge;
        private ToolStripButton cmdRemove;
        private ToolStripButton cmdReplace;
        private System.ComponentModel.IContainer components = null;

        public event ObjectChanged? ObjectChanged;
        public event SceneryChanged? SceneryChanged;

        /// <summary>
        /// Passes this window as sender so its own OnObjectChanged recognises and ignores the echo.
        /// </summary>
        private void RaiseObjectChanged(ObjectChangeLevel level, ObjectModel obj, string changeDescription)
        {
            if (ObjectChanged != null)
                ObjectChanged(level, obj, this, changeDescription);
        }

        private void RaiseSceneryChanged(SceneryChangeLevel level)
        {
            if (SceneryChanged != null)
                SceneryChanged(level, _currentScenery);

        }
        public void OnSceneryChanged(SceneryChangeLevel level, object scenery)
        {
            // Anything that is not a Scenery becomes null here.
            _currentScenery = scenery as Scenery;
            UpdateList();
        }

        public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            // Skips events raised here, so a selection made in this list does not rebuild the list
            // it came from.
            if (sender == this) return;

            UpdateList();
        }

        public void OnLoadPreviewState(bool loading)
        {
            _loading = loading;
            UpdateEnabled();
        }

        public SceneryObjectsEditor(Scenery scenery, IAllObjectReader allReader, IReaderWriterInfo objectReaderInfo)
        {
            // Controls must exist before UpdateList fills them; registration comes last, once the
            // form is fully set up.
            InitializeComponent();

            _allReader = allReader;
            _objectReaderInfo = objectReaderInfo;
            _currentScenery = scenery;

            UpdateList();
            EventDistributor.Instance.RegisterComponent(this);
        }

        private void UpdateList()
        {
            // Clear also removes the columns, so they are added again on every rebuild.
            lstObjects.Clear();
            lstObjects.Columns.Add("Name", DpiScaling.GetScaledSize(this, 150));
            lstObjects.Columns.Add("GUID", DpiScaling.GetScaledSize(this, 250));

            // Detached while filling so that marking the active model as selected is not reported
            // back out as a user selection.
            lstObjects.SelectedIndexChanged -= lstObjects_SelectedIndexChanged;
            if (_currentScenery != null)
            {
                foreach (ObjectModel m in _currentScenery.SortedObjectModelList)
                {
                    ListViewItem item = new ListViewItem { Text = m.Name  };
                    // The GUID is shown in FS2004 form when that version is preferred, otherwise
                    // in the default Guid format; double-click copies this text.
                    item.SubItems.Add(FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.FS2004 ? GuidConverter.FSXtoFS2004(m.Guid.ToString()) : m.Guid.ToString());

                    if (m == _currentScenery.ActiveObjectModel)
                    {
                        item.Selected = true;
                    }
                    lstObjects.Items.Add(item);
                }
            }

            lstObjects.SelectedIndexChanged += lstObjects_SelectedIndexChanged;

            UpdateEnabled();
        }

        private void lstObjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstObjects.SelectedIndices.Count > 0)
            {
                // The row index is used directly as an index into SortedObjectModelList, because
                // rows were added in that list's order.
                var selectedItem = _currentScenery.SortedObjectModelList[lstObjects.SelectedIndices[0]];
                // Clicking the already active object raises nothing.
                if (selectedItem != _currentScenery.ActiveObjectModel)
                {
                    RaiseObjectChanged(ObjectChangeLevel.NewObject, selectedItem, "Select new object");
                }
            }
            UpdateEnabled();
        }

        private void UpdateEnabled()
        {
            // Focus is only read while the list is enabled. Example: list focused, loading starts,
            // flag set and list disabled; loading ends, list enabled, focus restored and flag
            // cleared.
            if (lstObjects.Enabled) _listFocus = lstObjects.Focused;
            lstObjects.Enabled = !_loading;

            cmdMerge.Enabled = !_loading;
            // Remove and Replace read SelectedIndices[0], so they need a selected row.
            cmdRemove.Enabled = lstObjects.SelectedIndices.Count > 0 && !_loading;
            cmdReplace.Enabled = lstObjects.SelectedIndices.Count > 0 && !_loading;

            if (lstObjects.Enabled && _listFocus)
            {
                lstObjects.Focus();
                _listFocus = false;
            }
        }

        private void lstObjects_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lstObjects.SelectedItems.Count > 0)
            {
                // Copies the GUID column, the second subitem.
                Clipboard.SetText(lstObjects.SelectedItems[0].SubItems[1].Text);
            }
        }

        private void ListObjects_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unregisters so the distributor stops sending events to a closed window.
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        private void cmdRemove_Click(object sender, EventArgs e)
        {
            ObjectModel obj = _currentScenery.SortedObjectModelList[lstObjects.SelectedIndices[0]];
            _currentScenery.RemoveItem(obj);
            // Activates the first remaining model so an active object is still set after removal,
            // then reports it before the scenery change.
            _currentScenery.ActivateFirstModel();
            RaiseObjectChanged(ObjectChangeLevel.NewObject, _currentScenery.ActiveObjectModel, "Select new object");
            RaiseSceneryChanged(SceneryChangeLevel.ObjectRemoved);
        }

        private void cmdMerge_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = _objectReaderInfo.GetFilterString();
                // The dialog's FilterIndex is one-based while the setting is zero-based; a stored
                // 2 selects the third filter.
                dialog.FilterIndex = ModelConverterXUISettings.Default.LastReaderIndex + 1;
                dialog.Multiselect = true;

                if (File.Exists(ModelConverterXUISettings.Default.LastFile))
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(ModelConverterXUISettings.Default.LastFile);
                }

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    ModelConverterXUISettings.Default.LastReaderIndex = dialog.FilterIndex - 1;
                    // Only the first chosen file is remembered; its folder becomes the next
                    // starting directory.
                    ModelConverterXUISettings.Default.LastFile = dialog.FileName;

                    foreach (string fileName in dialog.FileNames)
                    {
                        // Each chosen file is read and merged in turn.
                        Scenery sceneryModel = _allReader.ReadObject(fileName) as Scenery;
                        _currentScenery.InsertScenery(sceneryModel);
                    }
                    RaiseObjectChanged(ObjectChangeLevel.NewObject, _currentScenery.ActiveObjectModel, "Select new object");
                    RaiseSceneryChanged(SceneryChangeLevel.ObjectAdded);
                }
            }
        }

        private void cmdReplace_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = _objectReaderInfo.GetFilterString();
                dialog.FilterIndex = ModelConverterXUISettings.Default.LastReaderIndex + 1;

                if (File.Exists(ModelConverterXUISettings.Default.LastFile))
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(ModelConverterXUISettings.Default.LastFile);
                }
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    ModelConverterXUISettings.Default.LastReaderIndex = dialog.FilterIndex - 1;

                    Scenery sceneryModel = _allReader.ReadObject(dialog.FileName) as Scenery;
                    if (sceneryModel != null)
                    {
                        ObjectModel origObj = _currentScenery.SortedObjectModelList[lstObjects.SelectedIndices[0]];
                        // The replacement takes over the original's GUID and name, so its row
                        // keeps the same name and GUID.
                        sceneryModel.ActiveObjectModel.Guid = origObj.Guid;
                        sceneryModel.ActiveObjectModel.Name = origObj.Name;
                        _currentScenery.RemoveItem(origObj);
                        _currentScenery.AddItem(sceneryModel.ActiveObjectModel);

                        RaiseObjectChanged(ObjectChangeLevel.NewObject, _currentScenery.ActiveObjectModel, "Replaced object");
                        RaiseSceneryChanged(SceneryChangeLevel.ObjectAdded);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes designer components before the base form.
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
        /// Designer layout: the list fills the area below the toolbar, allows one selection and
        /// keeps it visible without focus.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SceneryObjectsEditor));
            lstObjects = new ListView();
            toolStrip1 = new ToolStrip();
            cmdMerge = new ToolStripButton();
            cmdRemove = new ToolStripButton();
            cmdReplace = new ToolStripButton();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // lstObjects
            // 
            lstObjects.Dock = DockStyle.Fill;
            lstObjects.FullRowSelect = true;
            lstObjects.GridLines = true;
            lstObjects.HideSelection = false;
            lstObjects.Location = new System.Drawing.Point(0, 25);
            lstObjects.MultiSelect = false;
            lstObjects.Name = "lstObjects";
            lstObjects.Size = new System.Drawing.Size(447, 351);
            lstObjects.TabIndex = 0;
            lstObjects.UseCompatibleStateImageBehavior = false;
            lstObjects.View = View.Details;
            lstObjects.SelectedIndexChanged += lstObjects_SelectedIndexChanged;
            lstObjects.MouseDoubleClick += lstObjects_MouseDoubleClick;
            // 
            // toolStrip1
            // 
            toolStrip1.Items.AddRange(new ToolStripItem[] { cmdMerge, cmdRemove, cmdReplace });
            toolStrip1.Location = new System.Drawing.Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new System.Drawing.Size(447, 25);
            toolStrip1.TabIndex = 1;
            toolStrip1.Text = "tlstObjectsEditor";
            // 
            // cmdMerge
            // 
            cmdMerge.Image = Properties.Resources.add;
            cmdMerge.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdMerge.Name = "cmdMerge";
            cmdMerge.Size = new System.Drawing.Size(104, 22);
            cmdMerge.Text = "Merge scenery";
            cmdMerge.Click += cmdMerge_Click;
            // 
            // cmdRemove
            // 
            cmdRemove.Image = Properties.Resources.delete;
            cmdRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdRemove.Name = "cmdRemove";
            cmdRemove.Size = new System.Drawing.Size(106, 22);
            cmdRemove.Text = "Remove object";
            cmdRemove.Click += cmdRemove_Click;
            // 
            // cmdReplace
            // 
            cmdReplace.Image = (System.Drawing.Image)resources.GetObject("cmdReplace.Image");
            cmdReplace.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdReplace.Name = "cmdReplace";
            cmdReplace.Size = new System.Drawing.Size(104, 22);
            cmdReplace.Text = "Replace object";
            cmdReplace.Click += cmdReplace_Click;
            // 
            // SceneryObjectsEditor
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(447, 376);
            Controls.Add(lstObjects);
            Controls.Add(toolStrip1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SceneryObjectsEditor";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Scenery Objects Editor";
            FormClosing += ListObjects_FormClosing;
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
