/*
 * Loads the renderer settings into the dialog's controls and writes them back only when OK is
 * clicked. InitSettings copies each value from Renderer3DSettings.Default into a control: colors
 * are kept as the BackColor of read-only text boxes, numbers in NumericUpDown controls and flags
 * in check boxes. StoreSettings reverses that mapping field by field, so the two methods must list
 * the same settings. Restore default resets the settings object and then reloads the controls
 * through InitSettings.
 */
using System;
using System.Windows.Forms;

namespace EvviRex.Object.Renderer
{
    public partial class PreviewOptions : EvviRex.Utils.FormMemory
    {
        /// <summary>
        /// The size passed to the base constructor matches the ClientSize set in
        /// InitializeComponent.
        /// </summary>
        public PreviewOptions() : base(648, 590)
        {
            InitializeComponent();

            // This must run after InitializeComponent, because it writes to the controls that
            // InitializeComponent creates.
            InitSettings();
        }

        /// <summary>
        /// This method is also called after a reset, so it must overwrite every control it manages.
        /// Otherwise a control would keep a value the user edited before the reset.
        /// </summary>
        private void InitSettings()
        {
            txtBackgroundDay.BackColor = Renderer3DSettings.Default.BackgroundColorDay;
            txtBackGroundNight.BackColor = Renderer3DSettings.Default.BackgroundColorNight;
            txtGround.BackColor = Renderer3DSettings.Default.GroundColor;
            txtShadow.BackColor = Renderer3DSettings.Default.ShadowColor;
            txtAttachpoint.BackColor = Renderer3DSettings.Default.AttachPointColor;
            txtAttachpointSelected.BackColor = Renderer3DSettings.Default.SelectedAttachPointColor;
            txtBone.BackColor = Renderer3DSettings.Default.BoneColor;
            txtCrashbox.BackColor = Renderer3DSettings.Default.CrashBoxColor;
            txtNormal.BackColor = Renderer3DSettings.Default.NormalColor;
            txtCfgCamera.BackColor = Renderer3DSettings.Default.CFGCameraDefinitionColor;
            txtCfgContactPoint.BackColor = Renderer3DSettings.Default.CFGContactPointColor;
            txtCfgEngine.BackColor = Renderer3DSettings.Default.CFGEngineColor;
            txtCfgExit.BackColor = Renderer3DSettings.Default.CFGExitColor;
            txtCfgFuelTank.BackColor = Renderer3DSettings.Default.CFGFuelTankColor;
            txtCfgLight.BackColor = Renderer3DSettings.Default.CFGLightColor;
            txtCfgRotor.BackColor = Renderer3DSettings.Default.CFGRotorColor;
            txtCfgSmokeSystem.BackColor = Renderer3DSettings.Default.CFGSmokeSystemColor;
            txtCfgStationLoad.BackColor = Renderer3DSettings.Default.CFGStationLoadColor;
            txtGridLine.BackColor = Renderer3DSettings.Default.GridColor;
            txtGridLineOrigin.BackColor = Renderer3DSettings.Default.GridOriginColor;

            // Setting Value outside a control's range throws ArgumentOutOfRangeException. Minimum
            // is left at its default of 0 and Maximum is 1000, or 360 for the two rotations. A
            // stored negative grid size or a rotation of 400 would make the dialog fail while it
            // opens.
            numGridSize.Value = Convert.ToDecimal(Renderer3DSettings.Default.GridSize);
            numGridStep.Value = Convert.ToDecimal(Renderer3DSettings.Default.GridStep);
            numRotationX.Value = Convert.ToDecimal(Renderer3DSettings.Default.DefaultRotationX);
            numRotationY.Value = Convert.ToDecimal(Renderer3DSettings.Default.DefaultRotationY);
            numPanScale.Value = Convert.ToDecimal(Renderer3DSettings.Default.PanScale);
            numZoomScale.Value = Convert.ToDecimal(Renderer3DSettings.Default.ZoomScale);

            // The check box shows the opposite of the setting. PreviewEnabled true leaves the box
            // unchecked, and StoreSettings turns unchecked back into true.
            chkDisablePreview.Checked = !Renderer3DSettings.Default.PreviewEnabled;
            chkForceSimpleShader.Checked = Renderer3DSettings.Default.ForceSimpleShader;
            chkShowShaderWarnings.Checked = Renderer3DSettings.Default.ShowShaderWarnings;
            chkParticleFade.Checked = Renderer3DSettings.Default.FadeParticles;
            chkParticlePlaySound.Checked = Renderer3DSettings.Default.PlaySounds;
            chkSpotLightOnlyShowSelected.Checked = Renderer3DSettings.Default.OnlyShowSelectedSpotLight;
            numSpotLightWireframeStep.Value = Convert.ToDecimal(Renderer3DSettings.Default.SpotLightStep);
            numWireframeWidth.Value = Convert.ToDecimal(Renderer3DSettings.Default.WireframeLineWidth);
            numWireframeWidthSelected.Value = Convert.ToDecimal(Renderer3DSettings.Default.WireframeLineWidthHighlight);

            numSymbolScale.Value = Convert.ToDecimal(Renderer3DSettings.Default.InteractiveEditSymbolScale);
        }
        /// <summary>
        /// Each setting gets the same value it was loaded from, converted to double or single to
        /// match the settings property. The conversions go through Convert because the controls
        /// hold decimal values.
        /// </summary>
        private void StoreSettings()
        {
            Renderer3DSettings.Default.BackgroundColorDay = txtBackgroundDay.BackColor;
            Renderer3DSettings.Default.BackgroundColorNight = txtBackGroundNight.BackColor;
            Renderer3DSettings.Default.GroundColor = txtGround.BackColor;
            Renderer3DSettings.Default.ShadowColor = txtShadow.BackColor;
            Renderer3DSettings.Default.AttachPointColor = txtAttachpoint.BackColor;
            Renderer3DSettings.Default.SelectedAttachPointColor = txtAttachpointSelected.BackColor;
            Renderer3DSettings.Default.BoneColor = txtBone.BackColor;
            Renderer3DSettings.Default.CrashBoxColor = txtCrashbox.BackColor;
            Renderer3DSettings.Default.NormalColor = txtNormal.BackColor;
            Renderer3DSettings.Default.CFGCameraDefinitionColor = txtCfgCamera.BackColor;
            Renderer3DSettings.Default.CFGContactPointColor = txtCfgContactPoint.BackColor;
            Renderer3DSettings.Default.CFGEngineColor = txtCfgEngine.BackColor;
            Renderer3DSettings.Default.CFGExitColor = txtCfgExit.BackColor;
            Renderer3DSettings.Default.CFGFuelTankColor = txtCfgFuelTank.BackColor;
            Renderer3DSettings.Default.CFGLightColor = txtCfgLight.BackColor;
            Renderer3DSettings.Default.CFGRotorColor = txtCfgRotor.BackColor;
            Renderer3DSettings.Default.CFGSmokeSystemColor = txtCfgSmokeSystem.BackColor;
            Renderer3DSettings.Default.CFGStationLoadColor = txtCfgStationLoad.BackColor;
            Renderer3DSettings.Default.GridColor = txtGridLine.BackColor;
            Renderer3DSettings.Default.GridOriginColor = txtGridLineOrigin.BackColor;
            Renderer3DSettings.Default.GridSize = Convert.ToDouble(numGridSize.Value);
            Renderer3DSettings.Default.GridStep = Convert.ToDouble(numGridStep.Value);
            Renderer3DSettings.Default.DefaultRotationX = Convert.ToDouble(numRotationX.Value);
            Renderer3DSettings.Default.DefaultRotationY = Convert.ToDouble(numRotationY.Value);
            Renderer3DSettings.Default.PanScale = Convert.ToSingle(numPanScale.Value);
            Renderer3DSettings.Default.ZoomScale = Convert.ToSingle(numZoomScale.Value);

            // This is the same inversion as in InitSettings, so loading and storing round-trip: a
            // checked box stores PreviewEnabled = false.
            Renderer3DSettings.Default.PreviewEnabled = !chkDisablePreview.Checked;
            Renderer3DSettings.Default.ForceSimpleShader = chkForceSimpleShader.Checked;
            Renderer3DSettings.Default.ShowShaderWarnings = chkShowShaderWarnings.Checked;
            Renderer3DSettings.Default.FadeParticles = chkParticleFade.Checked;
            Renderer3DSettings.Default.PlaySounds = chkParticlePlaySound.Checked;
            Renderer3DSettings.Default.OnlyShowSelectedSpotLight = chkSpotLightOnlyShowSelected.Checked;
            Renderer3DSettings.Default.SpotLightStep = Convert.ToDouble(numSpotLightWireframeStep.Value);
            Renderer3DSettings.Default.WireframeLineWidth = Convert.ToSingle(numWireframeWidth.Value);
            Renderer3DSettings.Default.WireframeLineWidthHighlight = Convert.ToSingle(numWireframeWidthSelected.Value);

            Renderer3DSettings.Default.InteractiveEditSymbolScale = Convert.ToSingle(numSymbolScale.Value);
        }

        /// <summary>
        /// Every color text box in the Colors and Grid groups shares this handler. The sender
        /// identifies which box to recolor, and its BackColor is the value that StoreSettings later
        /// reads.
        /// </summary>
        private void txtSelectColor_Click(object? sender, EventArgs e)
        {
            // The dialog opens with the box's current color selected, so confirming without a
            // change keeps that color.
            ColorDialog dlg = new();
            Control c = (Control)sender;
            dlg.Color = c.BackColor;

            // Cancelling the dialog leaves the box's color unchanged.
            if (dlg.ShowDialog() == DialogResult.OK)
                c.BackColor = dlg.Color;
        }
        private void cmdRestoreDefault_Click(object? sender, EventArgs e)
        {
            // This resets the settings object itself rather than only the controls. Closing with
            // Cancel afterwards therefore does not bring back the values that were there before
            // the reset.
            Renderer3DSettings.Default.Reset();

            // Reloads the controls so they show the values restored by Reset.
            InitSettings();
        }
        private void cmdCancel_Click(object? sender, EventArgs e)
        {
            // Closes without calling StoreSettings, so control edits are dropped. A reset done
            // earlier still stands.
            this.Close();
        }
        private void cmdOK_Click(object? sender, EventArgs e)
        {
            // The controls are read into the settings before the form is closed.
            StoreSettings();
            this.Close();
        }
    }
}
