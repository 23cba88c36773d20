/*
 * Edits one Animation in place while a clone taken at construction is kept for rollback. Selecting
 * a key in lstKeys loads its values into the numeric fields, and the fields' change handlers write
 * them back into that key through UpdateKey and raise ObjectChanged and AnimationStateChanged.
 * DisableKeyUpdate and EnableKeyUpdate bracket every write the code itself makes to those fields,
 * so loading or syncing values does not echo back into the key. Rotation keys show both raw
 * quaternion components and Euler angles, kept in step by DecomposeQuaternion and
 * ComposeQuaternion. Cancel, or any close that did not come from OK or Cancel, copies the clone
 * back.
 */
using System;
using System.Windows.Forms;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;

namespace EvviRex.ModelConverterX.UI
{
    /// <summary>
    /// A window containing an animation key editor
    /// </summary>
    public partial class AnimationKeyEditor : Form, ITransmitObjectChanged, ITransmitAnimationState
    {
        /// <summary>
        /// Passed with every ObjectChanged event so listeners know which model the animation
        /// belongs to.
        /// </summary>
        private readonly ObjectModel _objectModel;
        /// <summary>
        /// The caller's own instance; every edit lands on it at once, which is why a rollback copy
        /// is needed.
        /// </summary>
        private readonly Animation _animation;
        /// <summary>
        /// Snapshot taken before any edit; RestoreChanges reads type, length, name and keys from
        /// it.
        /// </summary>
        private readonly Animation _origAnimation;
        /// <summary>
        /// Set by the OK and Cancel handlers before Close; while it is false, FormClosing treats
        /// the close as a cancel and restores the snapshot.
        /// </summary>
        private bool _properClose;

        /// <summary>
        /// One value per supported key subclass; these are the items of cmbType, and
        /// GetAnimationKeyType maps a key object to one of them.
        /// </summary>
        private enum AnimationKeyType
        {
            Translation,
            Rotation,
            Scale
        }

        /// <summary>
        /// Creates a new animation key editor
        /// </summary>
        /// <param name="animation">The animation to edit</param>
        /// <param name="objectModel">The object model the animation belongs to</param>
        public AnimationKeyEditor(Animation animation, ObjectModel objectModel)
        {
            InitializeComponent();
            // Registered for the form's lifetime; FormClosing unregisters it.
            EventDistributor.Instance.RegisterComponent(this);

            // prepare editors
            DisableKeyUpdate();
            FillRotationOrderCombo();
            SetUpDownLimits();


            _objectModel = objectModel;

            // use original object and backup clone
            _animation = animation;
            _origAnimation = animation.Clone() as Animation;

            cmbType.Items.Add(AnimationKeyType.Translation);
            cmbType.Items.Add(AnimationKeyType.Rotation);
            cmbType.Items.Add(AnimationKeyType.Scale);

            if (animation.Keys.Count > 0)
            {
                // The combo starts on the type of the existing keys; an empty animation starts on
                // Translation, which then decides the type of the first added key.
                cmbType.SelectedItem = GetAnimationKeyType(animation.Keys[0]);
            }
            else
            {
                cmbType.SelectedIndex = 0;
            }

            // txtLength.ValueChanged is not among the detached handlers, so this writes the length
            // straight back to the animation; a length outside the control's 0 to 100000 range
            // makes the Value setter throw.
            txtLength.Value = Convert.ToDecimal(_animation.Length);



            // Re-attached before UpdateKeyList, because selecting the first key runs
            // LstKeysSelectedIndexChanged, which detaches and re-attaches on its own.
            EnableKeyUpdate();

            UpdateKeyList();
            UpdateEnabled();
        }

        /// <summary>
        /// The selected order is read by both DecomposeQuaternion and ComposeQuaternion, so angles
        /// always refer to this order.
        /// </summary>
        private void FillRotationOrderCombo()
        {
            cmbOrder.Items.Clear();
            foreach (AxisRotationOrder order in Enum.GetValues(typeof(AxisRotationOrder)))
            {
                cmbOrder.Items.Add(order);
            }
            cmbOrder.SelectedItem = AxisRotationOrder.ZXY_Intrinsic;
        }

        /// <summary>
        /// The designer leaves the minimum at the NumericUpDown default of 0, so without these
        /// lines negative components would be rejected; the Euler fields are bounded to plus or
        /// minus 360.
        /// </summary>
        private void SetUpDownLimits()
        {
            txtX.Minimum = -100000;
            txtX.Maximum = 100000;
            txtY.Minimum = -100000;
            txtY.Maximum = 100000;
            txtZ.Minimum = -100000;
            txtZ.Maximum = 100000;
            txtW.Minimum = -100000;
            txtW.Maximum = 100000;

            txtRotX.Minimum = -360;
            txtRotX.Maximum = 360;
            txtRotY.Minimum = -360;
            txtRotY.Maximum = 360;
            txtRotZ.Minimum = -360;
            txtRotZ.Maximum = 360;
        }

        /// <summary>
        /// With the default of -1 the first key is selected; a non-negative time selects the list
        /// item equal to that time, which is how the same key stays selected after sorting or
        /// adding.
        /// </summary>
        private void UpdateKeyList(double selectedTime = -1)
        {
            lstKeys.Items.Clear();

            foreach (AnimationKey key in _animation.Keys)
            {
                lstKeys.Items.Add(key.Time);
            }

            if (selectedTime == -1 && lstKeys.Items.Count > 0)
            {
                lstKeys.SelectedIndex = 0;
            }
            else if (selectedTime >= 0)
            {
                lstKeys.SelectedItem = selectedTime;
            }
        }

        private void UpdateEnabled()
        {
            cmdRemoveKey.Enabled = lstKeys.SelectedIndex != -1;

            // The type can only change while at most one key exists, because
            // CmbTypeSelectedIndexChanged replaces only key 0; this keeps every key of an
            // animation the same type.
            cmbType.Enabled = lstKeys.Items.Count < 2 && lstKeys.SelectedIndex != -1;

            txtTime.Enabled = lstKeys.SelectedIndex != -1;

            txtX.Enabled = lstKeys.SelectedIndex != -1;
            txtY.Enabled = lstKeys.SelectedIndex != -1;
            txtZ.Enabled = lstKeys.SelectedIndex != -1;

            txtW.Enabled = lstKeys.SelectedIndex != -1;

            txtRotX.Enabled = lstKeys.SelectedIndex != -1;
            txtRotY.Enabled = lstKeys.SelectedIndex != -1;
            txtRotZ.Enabled = lstKeys.SelectedIndex != -1;

            cmdNormalize.Enabled = lstKeys.SelectedIndex != -1;
        }

        /// <summary>
        /// Any key that is not one of the three handled subclasses throws NotSupportedException, so
        /// the constructor and the selection handler fail on such animations.
        /// </summary>
        private static AnimationKeyType GetAnimationKeyType(AnimationKey key)
        {
            AnimationKeyType keyType;

            if (key is AnimationKeyTranslation)
            {
                keyType = AnimationKeyType.Translation;
            }
            else if (key is AnimationKeyRotation)
            {
                keyType = AnimationKeyType.Rotation;
            }
            else if (key is AnimationKeyScale)
            {
                keyType = AnimationKeyType.Scale;
            }
            else
            {
                throw new NotSupportedException("Animation key type is not supported");
            }

            return keyType;
        }

        /// <summary>
        /// Does nothing but refresh enabled states when the selection is cleared.
        /// </summary>
        private void LstKeysSelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstKeys.SelectedIndex != -1)
            {
                // Field writes below must not reach UpdateKey, or loading a key would write
                // half-loaded values back into it.
                DisableKeyUpdate();
                AnimationKey key = _animation.Keys[lstKeys.SelectedIndex];

                txtTime.Value = Convert.ToDecimal(key.Time);

                // Lets listeners move to the time of the selected key.
                RaiseAnimationState(key.Time);

                cmbType.SelectedItem = GetAnimationKeyType(key);

                var keyTrans = key as AnimationKeyTranslation;
                if (keyTrans != null)
                {
                    txtX.Value = Convert.ToDecimal(keyTrans.X);
                    txtY.Value = Convert.ToDecimal(keyTrans.Y);
                    txtZ.Value = Convert.ToDecimal(keyTrans.Z);

                    lblW.Visible = false;
                    txtW.Visible = false;

                    lblRotX.Visible = false;
                    txtRotX.Visible = false;
                    lblRotY.Visible = false;
                    txtRotY.Visible = false;
                    lblRotZ.Visible = false;
                    txtRotZ.Visible = false;

                    lblOrder.Visible = false;
                    cmbOrder.Visible = false;

                    cmdNormalize.Visible = false;
                    lblNormalizeWarning.Visible = false;

                }
                else
                {
                    var keyRot = key as AnimationKeyRotation;
                    if (keyRot != null)
                    {
                        txtX.Value = Convert.ToDecimal(keyRot.QX);
                        txtY.Value = Convert.ToDecimal(keyRot.QY);
                        txtZ.Value = Convert.ToDecimal(keyRot.QZ);
                        txtW.Value = Convert.ToDecimal(keyRot.QW);

                        // Fills the Euler fields from the just-loaded components;
                        // CheckNormalization then decides the warning label, which is therefore
                        // not set directly in this branch.
                        DecomposeQuaternion();
                        CheckNormalization();

                        lblW.Visible = true;
                        txtW.Visible = true;

                        lblRotX.Visible = true;
                        txtRotX.Visible = true;
                        lblRotY.Visible = true;
                        txtRotY.Visible = true;
                        lblRotZ.Visible = true;
                        txtRotZ.Visible = true;

                        lblOrder.Visible = true;
                        cmbOrder.Visible = true;

                        cmdNormalize.Visible = true;
                    }
                    else
                    {
                        var keyScale = key as AnimationKeyScale;
                        if (keyScale != null)
                        {
                            txtX.Value = Convert.ToDecimal(keyScale.X);
                            txtY.Value = Convert.ToDecimal(keyScale.Y);
                            txtZ.Value = Convert.ToDecimal(keyScale.Z);

                            lblW.Visible = false;
                            txtW.Visible = false;

                            lblRotX.Visible = false;
                            txtRotX.Visible = false;
                            lblRotY.Visible = false;
                            txtRotY.Visible = false;
                            lblRotZ.Visible = false;
                            txtRotZ.Visible = false;

                            lblOrder.Visible = false;
                            cmbOrder.Visible = false;

                            cmdNormalize.Visible = false;
                            lblNormalizeWarning.Visible = false;
                        }
                    }
                }
                EnableKeyUpdate();
            }

            UpdateEnabled();
        }


        /// <summary>
        /// Detaching a handler that is not attached does nothing, but attaching twice makes it fire
        /// twice, so every EnableKeyUpdate must follow a DisableKeyUpdate.
        /// </summary>
        private void DisableKeyUpdate()
        {
            txtTime.ValueChanged -= TxtTimeValueChanged;

            txtX.ValueChanged -= TxtXyzwValueChanged;
            txtY.ValueChanged -= TxtXyzwValueChanged;
            txtZ.ValueChanged -= TxtXyzwValueChanged;
            txtW.ValueChanged -= TxtXyzwValueChanged;

            cmbType.SelectedIndexChanged -= CmbTypeSelectedIndexChanged;

            txtRotX.ValueChanged -= UpdateRotationOnChanges;
            txtRotY.ValueChanged -= UpdateRotationOnChanges;
            txtRotZ.ValueChanged -= UpdateRotationOnChanges;
            cmbOrder.SelectedIndexChanged -= UpdateRotationOnChanges;
        }

        private void EnableKeyUpdate()
        {
            txtTime.ValueChanged += TxtTimeValueChanged;

            txtX.ValueChanged += TxtXyzwValueChanged;
            txtY.ValueChanged += TxtXyzwValueChanged;
            txtZ.ValueChanged += TxtXyzwValueChanged;
            txtW.ValueChanged += TxtXyzwValueChanged;

            cmbType.SelectedIndexChanged += CmbTypeSelectedIndexChanged;

            txtRotX.ValueChanged += UpdateRotationOnChanges;
            txtRotY.ValueChanged += UpdateRotationOnChanges;
            txtRotZ.ValueChanged += UpdateRotationOnChanges;
            cmbOrder.SelectedIndexChanged += UpdateRotationOnChanges;
        }

        /// <summary>
        /// The warning shows when the Length of the four components differs from 1 by more than
        /// 0.00001; for example a Length of 1.00002 shows it.
        /// </summary>
        private void CheckNormalization()
        {
            var quat = new Vector(4);
            quat.Data[0] = Convert.ToDouble(txtX.Value);
            quat.Data[1] = Convert.ToDouble(txtY.Value);
            quat.Data[2] = Convert.ToDouble(txtZ.Value);
            quat.Data[3] = Convert.ToDouble(txtW.Value);

            double length = quat.Length();


            lblNormalizeWarning.Visible = Math.Abs(length - 1) > 0.00001;
        }

        private void CmdCancelClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;

            // Restored before _properClose is set, and the flag then stops FormClosing from
            // restoring a second time.
            RestoreChanges();

            _properClose = true;

            Close();
        }

        /// <summary>
        /// The live object is refilled rather than replaced, since _animation is the caller's
        /// instance; the re-added keys are the snapshot's key objects.
        /// </summary>
        private void RestoreChanges()
        {
            _animation.ClearKeys();
            _animation.Type = _origAnimation.Type;
            _animation.Length = _origAnimation.Length;
            _animation.Name = _origAnimation.Name;
            foreach (AnimationKey key in _origAnimation.Keys)
            {
                _animation.AddKey(key, true);
            }
            // true selects the "Cancelled animation edits" message.
            RaiseObjectChanged(true);
        }

        /// <summary>
        /// Edits were already applied to the live animation, so OK only marks the close as
        /// intended.
        /// </summary>
        private void CmdOkClick(object sender, EventArgs e)
        {
            // Set first: under Mono, setting DialogResult on a modal form raises FormClosing at once.
            _properClose = true;

            DialogResult = DialogResult.OK;

            Close();
        }

        /// <summary>
        /// The first key goes at time 0; later keys go one past GetLength(), so if GetLength()
        /// returns 2.5 the new key is at 3.5.
        /// </summary>
        private void CmdAddKeyClick(object sender, EventArgs e)
        {
            double time = 0;
            if (_animation.Keys.Count > 0)
            {
                time = _animation.GetLength() + 1;
            }

            AnimationKey key;

            // New keys carry neutral values: zero translation, quaternion (0, 0, 0, 1) and unit
            // scale.
            switch ((AnimationKeyType)cmbType.SelectedItem)
            {
                case AnimationKeyType.Translation:
                    key = new AnimationKeyTranslation(time, 0, 0, 0);
                    break;

                case AnimationKeyType.Rotation:
                    key = new AnimationKeyRotation(time, 0, 0, 0, 1);
                    break;

                case AnimationKeyType.Scale:
                    key = new AnimationKeyScale(time, 1, 1, 1);
                    break;

                default:
                    throw new NotSupportedException("Animation key type is not supported");
            }


            _animation.AddKey(key, true);

            RaiseObjectChanged(false);

            // Raising txtLength fires txtLength_ValueChanged, so the animation length grows to
            // cover the new key but never shrinks.
            txtLength.Value = Math.Max(txtLength.Value, Convert.ToDecimal(time));
            UpdateKeyList(time);
        }

        /// <summary>
        /// Only enabled while a key is selected; afterwards the list falls back to its first key.
        /// </summary>
        private void CmdRemoveKeyClick(object sender, EventArgs e)
        {
            _animation.RemoveKeyAt(lstKeys.SelectedIndex);
            RaiseObjectChanged(false);

            UpdateKeyList();
            UpdateEnabled();
        }

        /// <summary>
        /// Requires a selected key, since index -1 would fail the Keys lookup. All four field
        /// values are passed whatever the key type, so translation and scale keys also receive the
        /// hidden W value.
        /// </summary>
        private void UpdateKey(bool sort = false)
        {
            AnimationKey key = _animation.Keys[lstKeys.SelectedIndex];

            key.UpdateValues(
                Convert.ToDouble(txtTime.Value), Convert.ToDouble(txtX.Value),
                Convert.ToDouble(txtY.Value), Convert.ToDouble(txtZ.Value), Convert.ToDouble(txtW.Value));

            RaiseObjectChanged(false);

            RaiseAnimationState(Convert.ToDouble(txtTime.Value));

            // Read after UpdateValues, so it is the new time, which lets UpdateKeyList reselect
            // the same key after sorting moves it.
            var selTime = key.Time;
            // Only time edits pass true, because only time affects key order.
            if (sort)
            {
                _animation.SortKeys();
                UpdateKeyList(selTime);
            }
        }

        private void TxtTimeValueChanged(object? sender, EventArgs? e)
        {
            UpdateKey(true);
            // A key moved past the end extends the length, for example a key moved to 12 when the
            // length is 10 makes the length 12.
            txtLength.Value = Math.Max(txtLength.Value, txtTime.Value);
        }

        private void TxtXyzwValueChanged(object sender, EventArgs e)
        {
            UpdateKey();

            // Raw component edits on a rotation key refresh the Euler fields with handlers
            // detached, so the new angles do not recompose and overwrite the typed components.
            if (GetAnimationKeyType(_animation.Keys[lstKeys.SelectedIndex]) == AnimationKeyType.Rotation)
            {
                DisableKeyUpdate();
                DecomposeQuaternion();

                CheckNormalization();
                EnableKeyUpdate();
            }

            RaiseObjectChanged(false);
        }

        /// <summary>
        /// Swaps key 0 for a fresh key of the chosen type at the same time, dropping its values;
        /// with no keys it only changes the type used by the next Add.
        /// </summary>
        private void CmbTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            if (_animation.Keys.Count > 0)
            {
                AnimationKey key;
                AnimationKeyType keyType = (AnimationKeyType)cmbType.SelectedItem;

                if (keyType == AnimationKeyType.Translation)
                {
                    key = new AnimationKeyTranslation(_animation.Keys[0].Time, 0, 0, 0);
                }
                else if (keyType == AnimationKeyType.Rotation)
                {
                    key = new AnimationKeyRotation(_animation.Keys[0].Time, 0, 0, 0, 1);
                }
                else if (keyType == AnimationKeyType.Scale)
                {
                    key = new AnimationKeyScale(_animation.Keys[0].Time, 1, 1, 1);
                }
                else
                {
                    throw new NotSupportedException($"Key type {keyType} is not supported");
                }

                _animation.RemoveKeyAt(0);
                _animation.AddKey(key, true);

                UpdateKeyList(_animation.Keys[0].Time);
            }
        }

        /// <summary>
        /// Runs for Euler edits and for order changes; an order change recomposes from the angles
        /// currently shown, so the rotation itself changes rather than being re-expressed.
        /// </summary>
        private void UpdateRotationOnChanges(object sender, EventArgs e)
        {
            // Detached so that writing the quaternion fields does not trigger TxtXyzwValueChanged
            // and re-decompose the angles mid-edit.
            DisableKeyUpdate();
            ComposeQuaternion();
            UpdateKey();
            EnableKeyUpdate();
            RaiseObjectChanged(false);
        }

        /// <summary>
        /// Routes the quaternion through a Transformation and reads the angles back in the order
        /// chosen in cmbOrder.
        /// </summary>
        private void DecomposeQuaternion()
        {
            Transformation trans = new Transformation();

            trans.SetRotation(new Quaternion(
                Convert.ToDouble(txtX.Value), Convert.ToDouble(txtY.Value), Convert.ToDouble(txtZ.Value),
                Convert.ToDouble(txtW.Value)));

            Vector3D rot = trans.GetRotation((AxisRotationOrder)cmbOrder.SelectedItem);
            txtRotX.Value = Convert.ToDecimal(rot.X);
            txtRotY.Value = Convert.ToDecimal(rot.Y);
            txtRotZ.Value = Convert.ToDecimal(rot.Z);
        }

        /// <summary>
        /// Inverse of DecomposeQuaternion: builds the rotation from the three angles in the chosen
        /// order and writes the resulting quaternion into the component fields.
        /// </summary>
        private void ComposeQuaternion()
        {
            Transformation trans = new Transformation();

            trans.SetRotation(
                Convert.ToDouble(txtRotX.Value), Convert.ToDouble(txtRotY.Value), Convert.ToDouble(txtRotZ.Value),
                (AxisRotationOrder)cmbOrder.SelectedItem);

            Quaternion quat = trans.GetRotationAsQuaternion();

            txtX.Value = Convert.ToDecimal(quat.X);
            txtY.Value = Convert.ToDecimal(quat.Y);
            txtZ.Value = Convert.ToDecimal(quat.Z);
            txtW.Value = Convert.ToDecimal(quat.W);
        }

        private void CmdNormalizeClick(object sender, EventArgs e)
        {
            // normalize quaternion
            Vector quat = new Vector(4);
            quat.Data[0] = Convert.ToDouble(txtX.Value);
            quat.Data[1] = Convert.ToDouble(txtY.Value);
            quat.Data[2] = Convert.ToDouble(txtZ.Value);
            quat.Data[3] = Convert.ToDouble(txtW.Value);

            double length = quat.Length();
            // A zero vector cannot be scaled to unit length, so the key is left unchanged.
            if (length == 0)
            {
                return;
            }
            DisableKeyUpdate();
            // Each component is divided by the Length, so a Length of 2 turns (0, 0, 0, 2) into
            // (0, 0, 0, 1).
            txtX.Value = Convert.ToDecimal(quat.Data[0] / length);
            txtY.Value = Convert.ToDecimal(quat.Data[1] / length);
            txtZ.Value = Convert.ToDecimal(quat.Data[2] / length);
            txtW.Value = Convert.ToDecimal(quat.Data[3] / length);

            DecomposeQuaternion();
            CheckNormalization();
            // Called explicitly because the field writes above ran with handlers detached and
            // would otherwise not reach the key.
            UpdateKey();

            EnableKeyUpdate();
        }

        private void txtLength_ValueChanged(object? sender, EventArgs? e)
        {
            _animation.Length = Convert.ToDouble(txtLength.Value);
        }

        /// <summary>
        /// Closing through the window frame counts as a cancel; unregistering happens on every
        /// close.
        /// </summary>
        private void AnimationKeyEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!_properClose)
            {
                RestoreChanges();
            }

            EventDistributor.Instance.UnRegisterComponent(this);
        }

        #region ITransmitObjectChanged Members

        public event ObjectChanged ObjectChanged;

        #endregion

        #region ITransmitAnimationState Members

        public event AnimationState AnimationStateChanged;

        /// <summary>
        /// Every edit reports AnimationChanged for the owning model; restore only chooses the
        /// message text.
        /// </summary>
        private void RaiseObjectChanged(bool restore = false)
        {
            ObjectChanged?.Invoke(ObjectChangeLevel.AnimationChanged, _objectModel, this, restore ? "Cancelled animation edits" : "Animation edited");
        }

        /// <summary>
        /// Passes false together with the time of the key being shown or edited.
        /// </summary>
        private void RaiseAnimationState(double time)
        {
            AnimationStateChanged?.Invoke(false, time);
        }

        #endregion
    }
}
