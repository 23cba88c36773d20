/*
 * Shows and edits one object model: name and GUID, the computed and override bounding box and
 * radius, per-LOD drawcall statistics, textures, attachpoints and the counts of animations, mouse
 * rectangles and visibility conditions. The constructor registers the form with EventDistributor
 * and FormClosing unregisters it. Changes made elsewhere reach OnObjectChanged and rebuild the
 * form through SetObject and UpdateForm. Edits made here are written straight to the model and
 * announced through ObjectChanged with the form as sender, so the form's own handler ignores them.
 * While UpdateForm fills the controls, _inInit is set so that change events fired by those
 * assignments do not write back to the model.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System;
using System.ComponentModel;
using GuidConverter = EvviRex.Utils.FS.GuidConverter;
using System.Windows.Forms;

namespace EvviRex.ModelConverterX.UI
{
    public partial class ObjectInformationForm : FormMemory, IReceiveObjectChanged, ITransmitObjectChanged, IReceiveSceneryChanged,
        IReceiveRepresentation
    {
        /// <summary>
        /// The model being shown; while null the form stays cleared and every edit handler does
        /// nothing.
        /// </summary>
        private ObjectModel _objectModel;
        /// <summary>
        /// Statistics of the active representation, rebuilt by UpdateForm and read by
        /// UpdateStatsList.
        /// </summary>
        private ObjectStatistics _stats;
        /// <summary>
        /// Index of the last clicked column of listView1; only 2, 3 and 4 pick a sort order for the
        /// part rows.
        /// </summary>
        private int _sortByColumn;
        private Scenery _scenery;
        /// <summary>
        /// True while UpdateForm fills the controls, so the change handlers triggered by those
        /// assignments skip writing to the model and raising events.
        /// </summary>
        private bool _inInit;

        /// <summary>
        /// Passes this form as sender, which OnObjectChanged uses to recognise and skip its own
        /// changes.
        /// </summary>
        private void RaiseObjectChanged(ObjectChangeLevel level, ObjectModel obj, string changeDescription)
        {
            ObjectChanged?.Invoke(level, obj, this, changeDescription);
        }

        public event ObjectChanged ObjectChanged;

        /// <summary>
        /// Changes raised by this form come back with sender equal to this and are skipped, so the
        /// form is not cleared and refilled while the user edits it. A null obj clears the form.
        /// </summary>
        public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            if (sender != this)
            {
                SetObject((ObjectModel)obj);
            }
        }

        /// <summary>
        /// A value that is not a Scenery is stored as null.
        /// </summary>
        public void OnSceneryChanged(SceneryChangeLevel level, object scenery)
        {
            _scenery = scenery as Scenery;
        }

        /// <summary>
        /// Everything is rebuilt because the statistics depend on the active representation.
        /// </summary>
        public void OnRepresentationChanged(int representation)
        {
            UpdateForm();
        }

        /// <summary>
        /// A null scenery passes null to SetObject, leaving the form empty. Registering lets the
        /// form receive object, scenery and representation events until FormClosing unregisters it.
        /// </summary>
        public ObjectInformationForm(Scenery scenery) : base(860, 485)
        {
            InitializeComponent();
            SetObject(scenery?.ActiveObjectModel);
            _scenery = scenery;

            EventDistributor.Instance.RegisterComponent(this);
        }

        private void SetObject(ObjectModel obj)
        {
            _objectModel = obj;
            UpdateForm();
        }

        /// <summary>
        /// Values are shown with three decimals, so a coordinate of 1.23456 is shown as "1.235".
        /// The checkbox handler is called directly because assigning Checked its current value
        /// raises no CheckedChanged, and the enabled state of the override boxes must still follow
        /// it. NumericUpDown throws ArgumentOutOfRangeException for values outside its range of
        /// -10000 to 10000.
        /// </summary>
        private void UpdateBoundingBox()
        {
            var bbox = _objectModel.GetBoundingBox(0, false);
            txtBBminX.Text = bbox.Min.X.ToString("0.000");
            txtBBminY.Text = bbox.Min.Y.ToString("0.000");
            txtBBminZ.Text = bbox.Min.Z.ToString("0.000");
            txtBBmaxX.Text = bbox.Max.X.ToString("0.000");
            txtBBmaxY.Text = bbox.Max.Y.ToString("0.000");
            txtBBmaxZ.Text = bbox.Max.Z.ToString("0.000");

            chkOverrideBoundingBox.Checked = _objectModel.DoOverrideBoundingBox;
            chkOverrideBoundingBox_CheckedChanged(null, null);
            txtOverrideBBoxMinX.Value = Convert.ToDecimal(_objectModel.OverrideBoundingBox.Min.X);
            txtOverrideBBoxMinY.Value = Convert.ToDecimal(_objectModel.OverrideBoundingBox.Min.Y);
            txtOverrideBBoxMinZ.Value = Convert.ToDecimal(_objectModel.OverrideBoundingBox.Min.Z);
            txtOverrideBBoxMaxX.Value = Convert.ToDecimal(_objectModel.OverrideBoundingBox.Max.X);
            txtOverrideBBoxMaxY.Value = Convert.ToDecimal(_objectModel.OverrideBoundingBox.Max.Y);
            txtOverrideBBoxMaxZ.Value = Convert.ToDecimal(_objectModel.OverrideBoundingBox.Max.Z);
        }

        private void UpdateRadius()
        {
            chkOverrideRadius.Checked = _objectModel.DoRadiusOverride;
            // Called directly for the same reason as in UpdateBoundingBox. The override box keeps
            // the default minimum of 0, so a negative stored override radius is outside its range.
            chkOverrideRadius_CheckedChanged(null, null);
            txtOverrideRadius.Value = Convert.ToDecimal(_objectModel.OverrideRadius);
            // Uses the same computed bounding box as UpdateBoundingBox.
            txtRadius.Text = _objectModel.GetBoundingBox(0, false).TotalRadius.ToString("0.000");
        }

        private void UpdateNameAndGuid()
        {
            // When FS2004 is the preferred version the GUID is shown in converted form, and
            // txtGUID_Validating converts it back before parsing.
            var guid = _objectModel.Guid.ToString();

            if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.FS2004)
            {
                guid = GuidConverter.FSXtoFS2004(guid);
            }

            txtName.Text = _objectModel.Name;
            txtGUID.Text = guid;
        }

        private void UpdateTextures()
        {
            // Appends to the list, relying on ClearForm having emptied it first; otherwise entries
            // would repeat.
            foreach (var t in _objectModel.TextureList)
            {
                lstTextures.Items.Add(t);
            }
        }

        private void UpdateAttachpoints()
        {
            foreach (var attached in _objectModel.AttachedObjectList)
            {
                if (attached is AttachedEffect effect)
                {
                    lstAttachpoints.Items.Add(effect.Name + " [" + effect.EffectName + "]");
                }
                else if (attached is AttachedLibraryObject library)
                {
                    lstAttachpoints.Items.Add($"{library.Name} [{library.Guid}]");
                }
                else if (attached is AttachedLight light)
                {
                    // Colour channels are scaled to 0..255 and truncated, so r=1.0, g=0.5, b=0
                    // gives "[R255 G127 B0]".
                    lstAttachpoints.Items.Add(string.Format("{0} [R{1} G{2} B{3}]",
                        light.Name,
                        (int)(light.Color.r * 255),
                        (int)(light.Color.g * 255),
                        (int)(light.Color.b * 255)));
                }
                else
                {
                    // Any other attached type shows only its name.
                    lstAttachpoints.Items.Add(attached.Name);
                }
            }
        }

        private void UpdateForm()
        {
            // Runs first, so a null model leaves an empty form.
            ClearForm();
            if (_objectModel != null)
            {
                _inInit = true;
                UpdateNameAndGuid();
                UpdateBoundingBox();
                UpdateRadius();
                // Only the active representation is counted.
                _stats = _objectModel.GetOnlyRepresentation(_objectModel.ActiveRepresentation).GetStatistics();
                UpdateStatsList();
                UpdateTextures();
                UpdateAttachpoints();
                lblNumAnim.Text = _objectModel.GetAnimationNames().Count.ToString();
                lblNumMouseRect.Text = _objectModel.GetMouseRectangleNames().Count.ToString();
                lblNumVisCond.Text = _objectModel.GetVisibilityConditionNames().Count.ToString();
                _inInit = false;
            }
        }

        /// <summary>
        /// The override checkboxes, numeric boxes and _stats are not reset here and keep their
        /// previous values.
        /// </summary>
        private void ClearForm()
        {
            txtName.Text = string.Empty;
            txtGUID.Text = string.Empty;
            txtBBminX.Text = string.Empty;
            txtBBminY.Text = string.Empty;
            txtBBminZ.Text = string.Empty;
            txtBBmaxX.Text = string.Empty;
            txtBBmaxY.Text = string.Empty;
            txtBBmaxZ.Text = string.Empty;
            listView1.Clear();
            lstTextures.Items.Clear();
            lstAttachpoints.Items.Clear();
            lblNumAnim.Text = "0";
            lblNumMouseRect.Text = "0";
            lblNumVisCond.Text = "0";
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void UpdateStatsList()
        {
            // ListView.Clear removes columns as well as items, so the columns are added again on
            // every rebuild, with widths scaled for the screen DPI.
            listView1.Clear();

            listView1.Columns.Add("LOD", DpiScaling.GetScaledSize(this, 50));
            listView1.Columns.Add("Drawcalls", DpiScaling.GetScaledSize(this, 75));
            listView1.Columns.Add("Triangles", DpiScaling.GetScaledSize(this, 75));
            listView1.Columns.Add("Texture vertices", DpiScaling.GetScaledSize(this, 100));
            listView1.Columns.Add("Texture", DpiScaling.GetScaledSize(this, 150));

            // With no statistics only the column headers remain.
            if (_stats == null)
                return;

            foreach (var lod in _stats.StatisticsLodList)
            {
                // A LOD row leaves the Texture column empty.
                var lvi = new ListViewItem() { Text = lod.Lod.ToString() };
                lvi.SubItems.Add(lod.DrawCalls.ToString());
                lvi.SubItems.Add(lod.Triangles.ToString());
                lvi.SubItems.Add(lod.Vertices.ToString());
                listView1.Items.Add(lvi);

                if (chkDetails.Checked && lod.PartList.Count > 0)
                {
                    // Columns 0 and 1 keep the existing part order. Sort reorders lod.PartList in
                    // place, so that order stays in the statistics object until another sort.
                    if (_sortByColumn > 1)
                    {
                        if (_sortByColumn == 2) // Triangles
                        {
                            lod.PartList.Sort(StatisticsPart.TriangleComparison);
                        }
                        else if (_sortByColumn == 3) // Vertices
                        {
                            lod.PartList.Sort(StatisticsPart.VerticesComparison);
                        }
                        else if (_sortByColumn == 4) // Texture
                        {
                            lod.PartList.Sort(StatisticsPart.TextureComparison);
                        }
                    }

                    foreach (var statsPart in lod.PartList)
                    {
                        // Part rows follow their LOD row with a blank LOD cell and count as one
                        // drawcall each.
                        var lviPart = new ListViewItem() { Text = "" };
                        lviPart.SubItems.Add("1");
                        lviPart.SubItems.Add(statsPart.Triangles.ToString());
                        lviPart.SubItems.Add(statsPart.Vertices.ToString());
                        // Texture names are shown in lower case.
                        lviPart.SubItems.Add(statsPart.Texture.ToLower());
                        listView1.Items.Add(lviPart);
                    }
                }
            }
        }

        private void chkDetails_CheckedChanged(object sender, EventArgs e)
        {
            if (_stats != null)
            {
                UpdateStatsList();
            }
        }

        private void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking any column rebuilds the list; only columns 2 to 4 change the part order.
            _sortByColumn = e.Column;
            UpdateStatsList();
        }

        private void cmdEditGUID_Click(object sender, EventArgs e)
        {
            // The name and GUID boxes start disabled; edits are committed by txtName_Leave and
            // txtGUID_Validating only while they are enabled.
            txtName.Enabled = !txtName.Enabled;
            txtGUID.Enabled = !txtGUID.Enabled;
        }

        private void cmdNewGUID_Click(object sender, EventArgs e)
        {
            if (_objectModel == null)
                return;

            var oldGuid = _objectModel.Guid;
            _objectModel.Guid = Guid.NewGuid();
            // Placements in the scenery that refer to the old GUID are moved to the new one.
            _scenery.UpdatePlacementGuid(oldGuid, _objectModel.Guid);

            // The form is rebuilt to show the new GUID before listeners are notified.
            UpdateForm();
            RaiseObjectChanged(ObjectChangeLevel.MinorChange, _objectModel, "New GUID");
        }

        private void txtGUID_Validating(object sender, CancelEventArgs e)
        {
            // An empty or disabled box skips validation, and the current GUID is left as it is.
            if (_objectModel != null && txtGUID.Enabled && txtGUID.Text.Length > 0)
            {
                try
                {
                    var newGuid = txtGUID.Text;

                    if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.FS2004)
                    {
                        newGuid = GuidConverter.FS2004toFSX(newGuid);
                    }

                    // Any exception from the conversion or from the Guid constructor goes to the
                    // catch block.
                    var guid = new Guid(newGuid);

                    lblGUIDError.Visible = false;

                    // Entering the same GUID again changes nothing and raises no event.
                    if (_objectModel.Guid != guid)
                    {
                        var oldGuid = _objectModel.Guid;
                        _objectModel.Guid = guid;
                        _scenery.UpdatePlacementGuid(oldGuid, _objectModel.Guid);

                        RaiseObjectChanged(ObjectChangeLevel.MinorChange, _objectModel, "Change GUID");
                    }
                }
                catch
                {
                    // Cancelling keeps the focus in the box until a valid GUID is entered or the
                    // box is emptied.
                    e.Cancel = true;
                    lblGUIDError.Visible = true;
                }
            }
        }

        private void ObjectInformationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        private void txtName_Leave(object sender, EventArgs e)
        {
            // The name is committed on leaving the box, only when editing is on and the text
            // differs from the model; an empty name is accepted.
            if (_objectModel != null && txtName.Enabled && txtName.Text != _objectModel.Name)
            {
                _objectModel.Name = txtName.Text;

                RaiseObjectChanged(ObjectChangeLevel.MinorChange, _objectModel, "Change name");
            }
        }

        private void chkOverrideBoundingBox_CheckedChanged(object sender, EventArgs e)
        {
            txtOverrideBBoxMinX.Enabled = chkOverrideBoundingBox.Checked;
            txtOverrideBBoxMinY.Enabled = chkOverrideBoundingBox.Checked;
            txtOverrideBBoxMinZ.Enabled = chkOverrideBoundingBox.Checked;
            txtOverrideBBoxMaxX.Enabled = chkOverrideBoundingBox.Checked;
            txtOverrideBBoxMaxY.Enabled = chkOverrideBoundingBox.Checked;
            txtOverrideBBoxMaxZ.Enabled = chkOverrideBoundingBox.Checked;

            // The enabled state always follows the checkbox, but the model is changed only outside
            // initialisation.
            if (!_inInit && _objectModel != null)
            {
                _objectModel.DoOverrideBoundingBox = chkOverrideBoundingBox.Checked;
                RaiseObjectChanged(ObjectChangeLevel.MinorChange, _objectModel, "Bounding box override changed");
            }
        }

        private void chkOverrideRadius_CheckedChanged(object sender, EventArgs e)
        {
            // The model is updated only outside initialisation, as for the bounding box override.
            txtOverrideRadius.Enabled = chkOverrideRadius.Checked;

            if (!_inInit && _objectModel != null)
            {
                _objectModel.DoRadiusOverride = chkOverrideRadius.Checked;
                RaiseObjectChanged(ObjectChangeLevel.MinorChange, _objectModel, "Radius override changed");
            }
        }

        private void txtOverrideRadius_ValueChanged(object sender, EventArgs e)
        {
            if (!_inInit && _objectModel != null)
            {
                // The decimal value is stored as a double; it lies between 0 and 10000.
                _objectModel.OverrideRadius = Convert.ToDouble(txtOverrideRadius.Value);
                RaiseObjectChanged(ObjectChangeLevel.MinorChange, _objectModel, "Radius override changed");
            }
        }

        private void txtOverrideBBoxMinZ_ValueChanged(object sender, EventArgs e)
        {
            UpdateOverrideBoundingBox();
        }

        private void txtOverrideBBoxMaxZ_ValueChanged(object sender, EventArgs e)
        {
            UpdateOverrideBoundingBox();
        }

        private void txtOverrideBBoxMinY_ValueChanged(object sender, EventArgs e)
        {
            UpdateOverrideBoundingBox();
        }

        private void txtOverrideBBoxMaxY_ValueChanged(object sender, EventArgs e)
        {
            UpdateOverrideBoundingBox();
        }

        private void txtOverrideBBoxMinX_ValueChanged(object sender, EventArgs e)
        {
            UpdateOverrideBoundingBox();
        }

        private void txtOverrideBBoxMaxX_ValueChanged(object sender, EventArgs e)
        {
            UpdateOverrideBoundingBox();
        }

        /// <summary>
        /// Each of the six box handlers ends here, and all six values are written at once. During
        /// UpdateBoundingBox each Value assignment fires this method, and _inInit stops it from
        /// storing a box whose values are partly new and partly old.
        /// </summary>
        private void UpdateOverrideBoundingBox()
        {
            if (!_inInit && _objectModel != null)
            {
                _objectModel.OverrideBoundingBox.Min = new Vector3D(
                    Convert.ToDouble(txtOverrideBBoxMinX.Value),
                    Convert.ToDouble(txtOverrideBBoxMinY.Value),
                    Convert.ToDouble(txtOverrideBBoxMinZ.Value));

                _objectModel.OverrideBoundingBox.Max = new Vector3D(
                    Convert.ToDouble(txtOverrideBBoxMaxX.Value),
                    Convert.ToDouble(txtOverrideBBoxMaxY.Value),
                    Convert.ToDouble(txtOverrideBBoxMaxZ.Value));

                RaiseObjectChanged(ObjectChangeLevel.MinorChange, _objectModel, "Bounding box override changed");
            }
        }
    }
}
