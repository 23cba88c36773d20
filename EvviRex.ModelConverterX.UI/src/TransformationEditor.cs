/*
 * Lets the user edit a transformation in place, either through its sixteen matrix cells or through
 * translation, rotation and scale with a chosen axis rotation order. A change in either group is
 * written into the shared transformation, the other group is recomputed from it, and ObjectChanged
 * is raised so listeners see the edit live. The constructor clones the transformation first, so
 * Cancel, or any close that bypasses the buttons, can put the original matrix back. The form
 * registers with the event distributor on construction and unregisters when closing.
 */
namespace EvviRex.ModelConverterX.UI
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using EvviRex.Geometry;
    using EvviRex.Interfaces.Events;
    using EvviRex.Object.DataModel;
    using EvviRex.Utils;

    public partial class TransformationEditor : FormMemory, ITransmitObjectChanged
    {
        #region Private Declarations

        /// <summary>
        /// The transformation passed in by the caller, changed directly as the user edits.
        /// </summary>
        private readonly Transformation _transformation;
        /// <summary>
        /// Clone taken before any edit; RestoreChanges copies its matrix back on cancel.
        /// </summary>
        private readonly Transformation _origTransformation;
        private readonly ObjectModel _objectModel;
        /// <summary>
        /// Set by the OK and Cancel handlers; while false, FormClosing treats the close as a cancel
        /// and reverts.
        /// </summary>
        private bool _properClose = false;

        #endregion

        #region Constructor
        public TransformationEditor(Transformation transformation, ObjectModel obj)
            : base(441, 386)
        {
            this.InitializeComponent();
            _transformation = transformation;
            _origTransformation = transformation.Clone() as Transformation;
            _objectModel = obj;
            // Order matters: the combo must hold a selection before UpdateFormDecompose casts
            // SelectedItem, and the limits must be set before values are written, since a
            // NumericUpDown rejects values outside Minimum and Maximum.
            this.FillRotationOrderCombo();
            this.SetNumericLimits();
            this.UpdateFormMatrix();
            this.UpdateFormDecompose();
            EventDistributor.Instance.RegisterComponent(this);
        }

        #endregion

        #region Usercontrol_Events
        private void RaiseObjectChanged(bool restore = false)
        {
            this.ObjectChanged?.Invoke(ObjectChangeLevel.GeometryChanged, _objectModel, this, restore ? "Cancelled transformation edits" : "Transformation edited");
        }
        #endregion

        #region Local Events

        private void FillRotationOrderCombo()
        {
            this.cmbOrder.Items.Clear();
            foreach (AxisRotationOrder order in Enum.GetValues(typeof(AxisRotationOrder)))
            {
                this.cmbOrder.Items.Add(order);
            }
            // The handler is attached only after the saved order is selected, so the initial
            // selection does not recompose the matrix.
            this.cmbOrder.SelectedItem = ModelConverterXUISettings.Default.LastRotationOrder;
            this.cmbOrder.SelectedIndexChanged += new System.EventHandler(cmbOrder_SelectedIndexChanged);
        }

        private void SetNumericLimits()
        {
            this.SetNumericLimits(this.grpMatrix);
            this.SetNumericLimits(this.grpDecompose);
        }

        /// <summary>
        /// Widens every numeric box in the group to the range -100000 to 100000 and attaches the
        /// shared value handler.
        /// </summary>
        private void SetNumericLimits(GroupBox group)
        {
            foreach (Control control in group.Controls)
            {
                var num = control as NumericUpDown;
                if (num != null)
                {
                    num.Minimum = -100000;
                    num.Maximum = 100000;
                    num.ValueChanged += new System.EventHandler(this.num_ValueChanged);
                }
            }
        }

        /// <summary>
        /// Used with EnableValueChanged around programmatic updates, so writing a box does not
        /// re-enter num_ValueChanged and feed the value back into the transformation.
        /// </summary>
        private void DisableValueChanged(GroupBox group)
        {
            foreach (Control control in group.Controls)
            {
                var num = control as NumericUpDown;
                if (num != null)
                {
                    num.ValueChanged -= new System.EventHandler(this.num_ValueChanged);
                }
            }
        }

        private void EnableValueChanged(GroupBox group)
        {
            foreach (Control control in group.Controls)
            {
                var num = control as NumericUpDown;
                if (num != null)
                {
                    num.ValueChanged += new System.EventHandler(this.num_ValueChanged);
                }
            }
        }

        private void num_ValueChanged(object sender, EventArgs e)
        {
            var num = sender as NumericUpDown;

            // Only the matrix boxes have "Mat" in their names; every other box belongs to the
            // decomposition group.
            if (num.Name.Contains("Mat"))
            {
                // The row and column are the digits at name positions 6 and 7, so "txtMat12" gives
                // row 1 and column 2.
                int row = Convert.ToInt32(num.Name.Substring(6, 1));
                int col = Convert.ToInt32(num.Name.Substring(7, 1));
                _transformation.Matrix.Data[row, col] = Convert.ToDouble(num.Value);
                this.UpdateFormDecompose();
            }
            else
            {
                // A single decomposition box change rebuilds the matrix from all nine
                // decomposition values.
                this.ComposeMatrix();
                this.UpdateFormMatrix();
            }

            this.RaiseObjectChanged();
        }

        private void ComposeMatrix()
        {
            // Rotation, translation and scale are applied in this order, using the rotation order
            // currently selected in the combo.
            _transformation.SetRotation(Convert.ToDouble(this.txtRotX.Value), Convert.ToDouble(this.txtRotY.Value), Convert.ToDouble(this.txtRotZ.Value), (AxisRotationOrder)this.cmbOrder.SelectedItem);
            _transformation.SetTranslation(Convert.ToDouble(this.txtTransX.Value), Convert.ToDouble(this.txtTransY.Value), Convert.ToDouble(this.txtTransZ.Value));
            _transformation.SetScale(Convert.ToDouble(this.txtScaleX.Value), Convert.ToDouble(this.txtScaleY.Value), Convert.ToDouble(this.txtScaleZ.Value));
        }

        private void UpdateFormMatrix()
        {
            // Handlers are detached first so these sixteen assignments do not trigger sixteen
            // matrix edits.
            this.DisableValueChanged(this.grpMatrix);
            this.txtMat00.Value = Convert.ToDecimal(_transformation.Matrix.Data[0, 0]);
            this.txtMat10.Value = Convert.ToDecimal(_transformation.Matrix.Data[1, 0]);
            this.txtMat20.Value = Convert.ToDecimal(_transformation.Matrix.Data[2, 0]);
            this.txtMat30.Value = Convert.ToDecimal(_transformation.Matrix.Data[3, 0]);
            this.txtMat01.Value = Convert.ToDecimal(_transformation.Matrix.Data[0, 1]);
            this.txtMat11.Value = Convert.ToDecimal(_transformation.Matrix.Data[1, 1]);
            this.txtMat21.Value = Convert.ToDecimal(_transformation.Matrix.Data[2, 1]);
            this.txtMat31.Value = Convert.ToDecimal(_transformation.Matrix.Data[3, 1]);
            this.txtMat02.Value = Convert.ToDecimal(_transformation.Matrix.Data[0, 2]);
            this.txtMat12.Value = Convert.ToDecimal(_transformation.Matrix.Data[1, 2]);
            this.txtMat22.Value = Convert.ToDecimal(_transformation.Matrix.Data[2, 2]);
            this.txtMat32.Value = Convert.ToDecimal(_transformation.Matrix.Data[3, 2]);
            this.txtMat03.Value = Convert.ToDecimal(_transformation.Matrix.Data[0, 3]);
            this.txtMat13.Value = Convert.ToDecimal(_transformation.Matrix.Data[1, 3]);
            this.txtMat23.Value = Convert.ToDecimal(_transformation.Matrix.Data[2, 3]);
            this.txtMat33.Value = Convert.ToDecimal(_transformation.Matrix.Data[3, 3]);
            this.EnableValueChanged(this.grpMatrix);
        }

        private void UpdateFormDecompose()
        {
            this.DisableValueChanged(this.grpDecompose);
            var translation = _transformation.GetTranslation();
            this.txtTransX.Value = Convert.ToDecimal(translation.X);
            this.txtTransY.Value = Convert.ToDecimal(translation.Y);
            this.txtTransZ.Value = Convert.ToDecimal(translation.Z);
            // The angles depend on the selected order, so the same matrix can show different
            // rotation values after the order changes.
            var rotation = _transformation.GetRotation((AxisRotationOrder)this.cmbOrder.SelectedItem);
            this.txtRotX.Value = Convert.ToDecimal(rotation.X);
            this.txtRotY.Value = Convert.ToDecimal(rotation.Y);
            this.txtRotZ.Value = Convert.ToDecimal(rotation.Z);
            var scales = _transformation.GetScales();
            this.txtScaleX.Value = Convert.ToDecimal(scales.X);
            this.txtScaleY.Value = Convert.ToDecimal(scales.Y);
            this.txtScaleZ.Value = Convert.ToDecimal(scales.Z);
            this.EnableValueChanged(this.grpDecompose);
        }

        private void CmdOkClick(object sender, EventArgs e)
        {
            // Set first: under Mono, setting DialogResult on a modal form raises FormClosing at once.
            _properClose = true;
            // Only the OK path leaves the edited matrix in place.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void CmdCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.RestoreChanges();
            _properClose = true;
            this.Close();
        }

        /// <summary>
        /// Copies back the matrix from the clone taken at construction and raises ObjectChanged
        /// with the cancellation message.
        /// </summary>
        private void RestoreChanges()
        {
            _transformation.Matrix = _origTransformation.Matrix;
            this.RaiseObjectChanged(true);
        }

        private void cmbOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The displayed angles are kept and reapplied under the new order, so the matrix
            // changes while the rotation boxes stay the same.
            this.ComposeMatrix();
            this.UpdateFormMatrix();
            this.RaiseObjectChanged();
        }

        #endregion

        #region Designer
        /// <summary>
        /// Exposes the live matrix of the edited transformation, which after OK holds the accepted
        /// edits.
        /// </summary>
        public Matrix Matrix
        {
            get
            {
                return _transformation.Matrix;
            }
        }

        public event ObjectChanged ObjectChanged;
        #endregion

        #region Eventhandler
        private void TransformationEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close through the title bar or any path other than the two buttons reverts the
            // edits.
            if (!_properClose)
            {
                this.RestoreChanges();
            }

            // Stores the chosen order so the next editor opens with it.
            ModelConverterXUISettings.Default.LastRotationOrder = (AxisRotationOrder)this.cmbOrder.SelectedItem;
            EventDistributor.Instance.UnRegisterComponent(this);
        }
        #endregion
    }
}
