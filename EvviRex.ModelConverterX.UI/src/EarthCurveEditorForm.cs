/*
 * Lets the user pick earth curve (projection) correction modes for geometry and for attached
 * objects, applies them to the current scenery and announces the result as an object change.
 * Suggested modes come from the correction tags already stored on the object and from the
 * preferred simulator version. Before applying, the chosen pair is checked against those tags, and
 * the user must confirm any combination outside the accepted transitions. The form registers with
 * the event distributor when built and unregisters on closing; in between, incoming object and
 * scenery changes replace the two fields it works on.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System;
using System.Windows.Forms;

namespace EvviRex.ModelConverterX.UI
{
    public partial class EarthCurveEditorForm : FormMemory, IReceiveObjectChanged, ITransmitObjectChanged, IReceiveSceneryChanged
    {
        /// <summary>
        /// Object whose correction tags drive both the suggested modes and the conflict check;
        /// while null, the correct button is disabled.
        /// </summary>
        private ObjectModel _objectModel = null;
        /// <summary>
        /// Scenery that receives the correction; replaced whenever a scenery change arrives.
        /// </summary>
        private Scenery _scenery = null;

        #region Events
        public event ObjectChanged ObjectChanged;

        private void RaiseObjectChanged(ObjectChangeLevel level, ObjectModel obj, string changeDescription)
        {
            // Passes this form as sender; with no subscribers the call does nothing.
            ObjectChanged?.Invoke(level, obj, this, changeDescription);
        }

        public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            // A direct cast, so a non-null object of another type throws; null passes through and
            // disables the button.
            SetObject((ObjectModel)obj);
        }

        public void OnSceneryChanged(SceneryChangeLevel level, object scenery)
        {
            // The as-cast turns an object of any other type into null rather than throwing.
            _scenery = scenery as Scenery;
        }
        #endregion

        public EarthCurveEditorForm(Scenery scenery, ObjectModel objectModel) : base(590, 277)
        {
            InitializeComponent();

            // Both combo boxes list every enum value and start at None, which SetObject may then
            // overwrite with suggestions.
            cmbGeometryMode.DataSource = Enum.GetValues(typeof(ProjectionCorrectionMode));
            cmbGeometryMode.SelectedItem = ProjectionCorrectionMode.None;

            cmbAttachedObjectMode.DataSource = Enum.GetValues(typeof(ProjectionCorrectionModeAttachedObject));
            cmbAttachedObjectMode.SelectedItem = ProjectionCorrectionModeAttachedObject.None;

            // Registration makes the form receive object and scenery events until it is
            // unregistered in FormClosing.
            EventDistributor.Instance.RegisterComponent(this);

            _scenery = scenery;
            SetObject(objectModel);

            locationControl1.SetScenery(scenery);
        }

        private void EarthCurveEditorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Without this the distributor would keep delivering events to a closed form.
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        private void SetObject(ObjectModel obj)
        {
            _objectModel = obj;
            // Correction needs an object, so the button stays disabled and no options are suggested while none is set.
            cmdCorrect.Enabled = _objectModel != null;
            if (_objectModel != null)
                SetInitialCorrectionOptions();
        }

        private void SetInitialCorrectionOptions()
        {
            // FS2002 suggests no correction and MSFS versions use their own rules. Any
            // other value, including FSX and versions not listed, falls through to the FSX rules.
            switch (FsUtilsSettingsWrapper.PreferredFsVersion)
            {
                case FsVersion.FS2002:
                    SetInitialOptionsNone();
                    break;
                case FsVersion.MSFS2020:
                case FsVersion.MSFS2024:
                    SetInitialOptionsMsfs();
                    break;
                default:
                    SetInitialOptionsFsx();
                    break;
            }
        }

        private void SetInitialOptionsNone()
        {
            cmbGeometryMode.SelectedItem = ProjectionCorrectionMode.None;
            cmbAttachedObjectMode.SelectedItem = ProjectionCorrectionModeAttachedObject.None;
        }

        private void SetInitialOptionsMsfs()
        {
            // Each mode toggles against its tag: a FlatToRound tag suggests RoundToFlat to undo
            // it, and any other tag, such as None, suggests FlatToRound.
            cmbGeometryMode.SelectedItem = ProjectionCorrection.GetObjectGeometryModeTag(_objectModel) == ProjectionCorrectionMode.FlatToRound ? ProjectionCorrectionMode.RoundToFlat : ProjectionCorrectionMode.FlatToRound;
            cmbAttachedObjectMode.SelectedItem = ProjectionCorrection.GetObjectAttachedObjectModeTag(_objectModel) == ProjectionCorrectionModeAttachedObject.FlatToRound ? ProjectionCorrectionModeAttachedObject.RoundToFlat : ProjectionCorrectionModeAttachedObject.FlatToRound;
        }

        private void SetInitialOptionsFsx()
        {
            ProjectionCorrectionMode geomMode = ProjectionCorrection.GetObjectGeometryModeTag(_objectModel);
            ProjectionCorrectionModeAttachedObject attMode = ProjectionCorrection.GetObjectAttachedObjectModeTag(_objectModel);

            // Worked cases: tags FlatToRound/FlatToRound suggest RoundToFlat/RoundToFlat; tags
            // FlatToRound/None suggest RoundToFlat/None; tags None/FlatToRoundXy suggest
            // None/RoundToFlatXy; tags None/None suggest FlatToRound/None.
            if (geomMode == ProjectionCorrectionMode.FlatToRound)
            {
                cmbGeometryMode.SelectedItem = ProjectionCorrectionMode.RoundToFlat;
                cmbAttachedObjectMode.SelectedItem = attMode == ProjectionCorrectionModeAttachedObject.FlatToRound ? ProjectionCorrectionModeAttachedObject.RoundToFlat : ProjectionCorrectionModeAttachedObject.None;
            }
            else if (attMode == ProjectionCorrectionModeAttachedObject.FlatToRoundXy)
            {
                cmbGeometryMode.SelectedItem = ProjectionCorrectionMode.None;
                cmbAttachedObjectMode.SelectedItem = ProjectionCorrectionModeAttachedObject.RoundToFlatXy;
            }
            else
            {
                cmbGeometryMode.SelectedItem = ProjectionCorrectionMode.FlatToRound;
                cmbAttachedObjectMode.SelectedItem = ProjectionCorrectionModeAttachedObject.None;
            }
        }

        /// <summary>
        /// Returns OK without asking when the chosen pair is one of four accepted moves from the
        /// object's tags: a first FlatToRound correction on an untagged object, or undoing geometry
        /// only, the XY attached correction only, or both. Any other pair asks the user, and only
        /// Yes still returns OK.
        /// </summary>
        private DialogResult CheckCorrectionSettingsAgainstObject(ProjectionCorrectionMode geometryMode, ProjectionCorrectionModeAttachedObject attachedObjectMode)
        {
            ProjectionCorrectionMode geom = ProjectionCorrection.GetObjectGeometryModeTag(_objectModel);
            ProjectionCorrectionModeAttachedObject att = ProjectionCorrection.GetObjectAttachedObjectModeTag(_objectModel);
            bool condition1 = geom == ProjectionCorrectionMode.None && att == ProjectionCorrectionModeAttachedObject.None && geometryMode == ProjectionCorrectionMode.FlatToRound && (attachedObjectMode == ProjectionCorrectionModeAttachedObject.None || attachedObjectMode == ProjectionCorrectionModeAttachedObject.FlatToRound);
            bool condition2 = geom == ProjectionCorrectionMode.FlatToRound && att == ProjectionCorrectionModeAttachedObject.None && geometryMode == ProjectionCorrectionMode.RoundToFlat && attachedObjectMode == ProjectionCorrectionModeAttachedObject.None;
            bool condition3 = geom == ProjectionCorrectionMode.None && att == ProjectionCorrectionModeAttachedObject.FlatToRoundXy && geometryMode == ProjectionCorrectionMode.None && attachedObjectMode == ProjectionCorrectionModeAttachedObject.RoundToFlatXy;
            bool condition4 = geom == ProjectionCorrectionMode.FlatToRound && att == ProjectionCorrectionModeAttachedObject.FlatToRound && geometryMode == ProjectionCorrectionMode.RoundToFlat && attachedObjectMode == ProjectionCorrectionModeAttachedObject.RoundToFlat;

            if (!condition1 && !condition2 && !condition3 && !condition4)
            {
                DialogResult messageResult = MessageBox.Show("The specified projection correction options conflict with the corrections already applied to the object before. Are you sure you want to continue?", "ModelConverterX", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (messageResult != DialogResult.Yes)
                {
                    // Abort makes the click handler return before anything is applied.
                    return DialogResult.Abort;
                }
            }

            return DialogResult.OK;
        }

        private void cmdCorrect_Click(object sender, EventArgs e)
        {
            // A missing selection is read as None, so the casts never see null.
            ProjectionCorrectionMode geometryMode = cmbGeometryMode.SelectedItem != null ? (ProjectionCorrectionMode)cmbGeometryMode.SelectedItem : ProjectionCorrectionMode.None;
            ProjectionCorrectionModeAttachedObject attachedObjectMode = cmbAttachedObjectMode.SelectedItem != null ? (ProjectionCorrectionModeAttachedObject)cmbAttachedObjectMode.SelectedItem : ProjectionCorrectionModeAttachedObject.None;

            // The check runs before the correction object is created, so a declined warning leaves
            // the scenery untouched.
            if (CheckCorrectionSettingsAgainstObject(geometryMode, attachedObjectMode) == DialogResult.Abort) return;

            ProjectionCorrection proj = new ProjectionCorrection();
            // The correction works on the scenery with the selected modes; the object itself is
            // used only for reading tags.
            proj.ApplyCorrection(_scenery, geometryMode, attachedObjectMode);

            // Announced as a geometry change so registered receivers can refresh after the scenery
            // was altered.
            RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _objectModel, "Apply earth curve correction");
        }
    }
}
