/*
 * Hosts an OpenGL preview of a 3D object model in a user control and ties its toolbars to two
 * Renderer3D instances and the shared render settings. Objects, highlights, LOD and animation
 * state arrive through the Receive interface methods, which are registered with EventDistributor.
 * LOD and animation changes leave through the DisplayLODChanged and AnimationStateChanged events.
 * Toolbar handlers flip values through a Renderer3DSettingsWrapper, mirror them in button check
 * marks, and repaint through RefreshPreview, which runs previewHandler's Paint. Animation time
 * lives in previewHandler.Time, and both frame setters wrap it into the object's animation length.
 * Image export uses the separate imageHandler, so the view on screen is not moved.
 */
using EvviRex.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvviRex.ObjectRenderer
{
    public partial class Renderer3DControl : UserControl, ReceiveObjectChanged, ReceiveHighlightMaterial, ReceiveHighlightSceneGraphNode, ReceiveDisplayLOD, ReceiveAnimationState, TransmitAnimationState, ReceiveGenerateImage, TransmitDisplayLOD
    {
        #region variables

        // All changes are performed on the preview. 
        // The image handler is used to render images into memory instead of the canvas.
        readonly Renderer3D previewHandler;
        readonly Renderer3D imageHandler;

        /// <summary>
        /// The model last delivered by OnObjectChanged while previews were enabled. It is null when
        /// none was sent or when the object was not an ObjectModel, because of the "as" cast.
        /// </summary>
        EvviRex.ObjectModel3D.ObjectModel currentObject;

        /// <summary>
        /// True while playback runs. Only SetAnimationRunning changes it, and tmAnim_Tick reads it
        /// to advance one frame per tick.
        /// </summary>
        bool animationRunning;
        /// <summary>
        /// Cached result of HasEffects for the current object, so the idle timer can keep
        /// repainting effects without asking the model on each tick.
        /// </summary>
        bool hasEffects;

        #endregion
        #region events

        /// <summary>
        /// Raised with the running flag and the current time when playback starts or stops and when
        /// the frame is stepped.
        /// </summary>
        public event AnimationState AnimationStateChanged;
        /// <summary>
        /// Raised with the LOD picked in the LOD combo box; the control applies a LOD only when one
        /// comes back through OnDisplayLODChanged.
        /// </summary>
        public event DisplayLOD DisplayLODChanged;

        #endregion

        /// <summary>
        /// Builds the designer layout, creates both renderers and wires input, then syncs the
        /// sliders, PBR choices and buttons to the stored settings, after registering with
        /// EventDistributor.
        /// </summary>
        public Renderer3DControl(IErrorReporter errorReporter)
        {
            InitializeComponent();

            // The GL context of previewControl is made current before either renderer is
            // constructed against that control.
            this.previewControl.MakeCurrent();

            this.previewHandler = new Renderer3D(previewControl, errorReporter);
            // In this control only previewHandler receives mouse, keyboard and Paint events;
            // imageHandler renders only when OnGenerateImage asks it to.
            this.previewControl.MouseMove += new MouseEventHandler(this.previewHandler.MouseMove);
            this.previewControl.MouseWheel += new MouseEventHandler(this.previewHandler.MouseWheel);
            this.previewControl.KeyPress += this.previewHandler.KeyPress;
            this.previewControl.KeyUp += this.previewHandler.KeyUp;
            this.previewControl.Paint += this.previewHandler.Paint;

            // Shares previewControl with the preview but gets its own model through
            // OnGenerateImage, so exports leave the visible preview's object untouched.
            this.imageHandler = new Renderer3D(previewControl, errorReporter);

            // Both secondary strips start hidden; CheckAnimationToolbar and the light-direction
            // button show them later.
            tlstAnimation.Visible = false;
            tlstLightDirection.Visible = false;

            // Azimuth spans 0 to 360 and elevation 0 to 90. Stored values pass through
            // Convert.ToInt32, which rounds, so a stored 45.6 shows as 46.
            sldLightAzimuth.SetMaximum(360);
            sldLightAzimuth.Value = Convert.ToInt32(Renderer3DSettings.Default.LightAzimuth);
            sldLightElevation.SetMaximum(90);
            sldLightElevation.Value = Convert.ToInt32(Renderer3DSettings.Default.LightElevation);

            // Setup PBR layout selector
            tlstiPBRLayout.Items.Add(EvviRex.ObjectModel3D.PBRLayoutStyle.Blender);
            tlstiPBRLayout.Items.Add(EvviRex.ObjectModel3D.PBRLayoutStyle.GLTF);
            tlstiPBRLayout.Items.Add(EvviRex.ObjectModel3D.PBRLayoutStyle.Portable);
            // Index 0 selects Blender, the first entry added, until OnObjectChanged shows a
            // model's own layout.
            tlstiPBRLayout.SelectedIndex = 0;

            // register event handling 
            EventDistributor.Instance.RegisterComponent(this);

            // Set buttons to default display
            this.SetButtons();
        }

        ~Renderer3DControl()
        {
            // Runs when the control is finalized and removes only this control from the
            // distributor; UnRegisterEventDistributor also removes both renderers.
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        /// <summary>
        /// Removes this control and both renderers from EventDistributor so none of them receives
        /// further distributed notifications.
        /// </summary>
        public void UnRegisterEventDistributor()
        {
            // De-register the main display
            EventDistributor.Instance.UnRegisterComponent(this);
            // De-register the render handlers
            EventDistributor.Instance.UnRegisterComponent(this.previewHandler);
            EventDistributor.Instance.UnRegisterComponent(this.imageHandler);
        }

        #region event transmitters
        /// <summary>
        /// The null check covers the case of no subscribers, where invoking the event would throw
        /// NullReferenceException.
        /// </summary>
        private void RaiseDisplayLODChanged(int lod) {
            if (DisplayLODChanged != null) {
                DisplayLODChanged(lod);
            }
        }

        private void RaiseAnimationStateChanged(bool running, double time) {
            if (AnimationStateChanged != null) {
                AnimationStateChanged(running, time);
            }
        }
        #endregion
        #region events receivers
        /// <summary>
        /// Applies the incoming state without echoing it back: SetAnimationRunning raises only when
        /// the running flag actually changes, and SetAnimationFrame raises nothing.
        /// </summary>
        public void OnAnimationStateChanged(bool running, double time) {
            this.SetAnimationRunning(running);

            this.SetAnimationFrame(time);
        }

        public void OnDisplayLODChanged(int lod) {
            this.ChangeLOD(lod);
        }

        /// <summary>
        /// Stores both highlight lists on the preview renderer and pushes the model again at Style
        /// level, so the material styling is rebuilt before the repaint.
        /// </summary>
        public void OnHighlightMaterialChanged(List<object> mats, List<object> secMats)
        {
            this.previewHandler.HighlightedMaterials = mats;
            this.previewHandler.SecondaryHightlightedMaterials = secMats;

            this.previewHandler.SetObjectModel(this.currentObject, ObjectChangeLevel.Style);

            this.RefreshPreview();
        }

        /// <summary>
        /// Node highlights need no model refresh; storing the list and repainting is enough.
        /// </summary>
        public void OnHighlightSceneGraphNodeChanged(List<object> node)
        {
            this.previewHandler.HighlightedSceneGraphNodes = node;

            this.RefreshPreview();
        }

        #endregion
        #region Animation handling

        /// <summary>
        /// Shows the animation strip only when the model reports an animation and the main toolbar
        /// is visible, and sizes the slider to the animation length. With no object the strip keeps
        /// whatever visibility it had.
        /// </summary>
        private void CheckAnimationToolbar()
        {
            if (this.currentObject != null)
            {
                if (this.currentObject.HasAnimation(EvviRex.Geometry.AnimationType.none, false) && this.ShowToolbar)
                {
                    this.tlstAnimation.Visible = true;
                    this.tlstAnimation.BringToFront();
                    this.tlstiAnimSlider.SetMaximum(this.currentObject.GetAnimationLength(null));
                }
                else
                {
                    this.tlstAnimation.Visible = false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Only the preview renderer reloads its settings here; imageHandler is not told.
        /// </summary>
        public void OnSettingsChanged()
        {
            this.previewHandler.ReloadSettings();
        }

        /// <summary>
        /// Ignored entirely while PreviewEnabled is off, so currentObject keeps the previous model
        /// until a change arrives with previews on.
        /// </summary>
        public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            if (Renderer3DSettings.Default.PreviewEnabled)
            {
                this.currentObject = obj as EvviRex.ObjectModel3D.ObjectModel;

                // The model goes to the renderer first; the LOD, livery and PBR controls are then
                // rebuilt from the same object.
                this.previewHandler.SetObjectModel(this.currentObject, level);

                this.UpdateLODList();
                this.UpdateLiveriesList();

                // Shows the model's own PBR layout in the selector.
                if (this.currentObject != null) { tlstiPBRLayout.SelectedItem = this.currentObject.PBRLayoutStyle; }


                // Check if object has effects
                if (this.currentObject != null)
                {
                    // Read by tmAnim_Tick to keep repainting while no animation is playing.
                    hasEffects =  this.currentObject.HasEffects();
                }
                else
                {
                    hasEffects = false;
                }

                this.CheckAnimationToolbar();

                this.RefreshPreview();
            }
        }

        /// <summary>
        /// Update the levels of detail in the preview
        /// </summary>
        private void UpdateLODList()
        {
            // The list is cleared even without an object, so no LOD list left from the previous
            // model remains.
            this.tlstiLODs.Items.Clear();

            if (this.currentObject != null)
            {
                // Items are the boxed ints from GetLODs(true), and the selection mirrors
                // ActiveLOD.
                foreach (int lod in this.currentObject.GetLODs(true))
                {
                    this.tlstiLODs.Items.Add(lod);
                }
                this.tlstiLODs.SelectedItem = this.currentObject.ActiveLOD;
            }
        }

        private void UpdateLiveriesList()
        {
            this.tlstiLiveries.Items.Clear();

            if (this.currentObject != null)
            {
                // A model without liveries disables the selector and leaves it empty; with no
                // object at all, the Enabled state stays as it was.
                if (this.currentObject.Liveries.Count == 0)
                {
                    this.tlstiLiveries.Enabled = false;
                    return;
                }
                foreach (string livery in this.currentObject.Liveries) { this.tlstiLiveries.Items.Add(livery); }

                // ActiveLivery is used as an index, so it must lie between 0 and Liveries.Count -
                // 1, or the combo box throws ArgumentOutOfRangeException. The SelectedIndexChanged
                // this fires finds ActiveLivery already equal and does nothing.
                this.tlstiLiveries.SelectedIndex = this.currentObject.ActiveLivery;
                this.tlstiLiveries.Enabled = true;
            }
        }

        private void tlstiShowAttachedObjects_Click(object sender, EventArgs e)
        {
            // Reads and writes the setting through a new wrapper rather than a field of this
            // control. The button is flipped separately because CheckOnClick is not set, so a
            // click never changes Checked by itself.
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ShowAttachedObjects = !settings.ShowAttachedObjects;

            tlstiShowAttachedObjects.Checked = !tlstiShowAttachedObjects.Checked;

            this.RefreshPreview();
        }

        /// <summary>
        /// Public so callers outside the toolbar can toggle the grid; the grid button's click
        /// handler also routes here.
        /// </summary>
        public void ToggleGrid()
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ShowGrid = !settings.ShowGrid;

            tlstiShowGrid.Checked = !tlstiShowGrid.Checked;

            this.RefreshPreview();
        }
        /// <summary>
        /// Writes the ground axis and offset without touching the ground visibility toggle, then
        /// repaints.
        /// </summary>
        public void SetGroundParameters(Axis axis, double offset) {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.GroundUp = axis;
            settings.GroundOffset = offset;

            this.RefreshPreview();
        }
        /// <summary>
        /// Same toggle as tlstiShowGround_Click, exposed for callers outside the toolbar.
        /// </summary>
        public void ToggleGround()
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ShowGround = !settings.ShowGround;

            tlstiShowGround.Checked = !tlstiShowGround.Checked;

            this.RefreshPreview();
        }

        private void tlstiShowGrid_Click(object sender, EventArgs e)
        {
            this.ToggleGrid();
        }

        private void tlstiShowNormals_Click(object sender, EventArgs e)
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ShowNormals = !settings.ShowNormals;

            // The check mark is taken from the setting just written instead of being flipped, so
            // the button and the setting agree after the click.
            tlstiShowNormals.Checked = settings.ShowNormals;

            this.RefreshPreview();
        }

        private void tstiShowCrashBoxes_Click(object sender, EventArgs e)
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ShowCrashBoxes = !settings.ShowCrashBoxes;

            tstiShowCrashBoxes.Checked = !tstiShowCrashBoxes.Checked;

            this.RefreshPreview();
        }

        /// <summary>
        /// Applies the combo box selection to the model. A selection exists only after
        /// UpdateLODList filled the list from a non-null currentObject, and a null object empties
        /// the list.
        /// </summary>
        private void UpdateLOD()
        {
            if (this.tlstiLODs.SelectedItem != null)
            {
                // The items were added as boxed int, so this unboxing cast matches them.
                this.currentObject.ActiveLOD = (int)tlstiLODs.SelectedItem;
                this.RefreshPreview();
            }
        }

        /// <summary>
        /// true frames the camera on the box from GetBoundingBox(true); false restores the
        /// renderer's default view. Without an object the camera is left alone, but the canvas
        /// still repaints.
        /// </summary>
        private void ResetPreview(bool useBoundingBox)
        {
            if (this.currentObject != null)
            {
                if (useBoundingBox) { this.previewHandler.ResetView(this.currentObject.GetBoundingBox(true)); }
                else { this.previewHandler.ResetView(); }
            }
            this.RefreshPreview();
        }

        private void RefreshPreview()
        {
            // Control.Refresh invalidates and repaints at once, which runs previewHandler.Paint
            // through the handler wired in the constructor.
            this.previewControl.Refresh();
        }

        /// <summary>
        /// Iterates through the items of the dropdown viewmode button
        /// </summary>
        private void tlstiViewMode_DropDownOpening(object sender, EventArgs e)
        {
            // Every entry is cleared first so that only the entry for the stored mode ends up
            // checked; a mode outside the listed cases leaves none checked.
            freeRotateToolStripMenuItem.Checked = false;
            leftToolStripMenuItem1.Checked = false;
            rightToolStripMenuItem1.Checked = false;
            frontToolStripMenuItem1.Checked = false;
            backToolStripMenuItem1.Checked = false;
            topToolStripMenuItem1.Checked = false;
            bottomToolStripMenuItem1.Checked = false;

            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();

            switch (settings.ViewMode)
            {
                case ViewMode.FreeRotate:
                    freeRotateToolStripMenuItem.Checked = true;
                    break;
                case ViewMode.Left:
                    leftToolStripMenuItem1.Checked = true;
                    break;
                case ViewMode.Right:
                    rightToolStripMenuItem1.Checked = true;
                    break;
                case ViewMode.Front:
                    frontToolStripMenuItem1.Checked = true;
                    break;
                case ViewMode.Back:
                    backToolStripMenuItem1.Checked = true;
                    break;
                case ViewMode.Top:
                    topToolStripMenuItem1.Checked = true;
                    break;
                case ViewMode.Bottom:
                    bottomToolStripMenuItem1.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Sets the view mode settings, redraws the scene.
        /// </summary>
        /// <param name="mode">The view mode</param>
        public void SetViewMode(ViewMode mode)
        {
            // Assign the newly selected user mode for camera operations
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            // SetButtons shows the new mode in the status label, and the camera is then reframed
            // on the bounding box.
            settings.ViewMode = mode;

            // Set the buttons in such a way that the displayed one is correct 
            this.SetButtons();

            // Automatic view adjustment. 
            this.ResetPreview(true);
        }

        /// <summary>
        /// LODs absent from the list are ignored, so a LOD announced for some other model has no
        /// effect here.
        /// </summary>
        private void ChangeLOD(int lod)
        {
            // Contains compares boxed ints by value, so the int argument matches the ints added in
            // UpdateLODList.
            if (this.tlstiLODs.Items.Contains(lod))
            {
                this.tlstiLODs.SelectedItem = lod;
                this.UpdateLOD();
            }
        }

        #region Common Event Handlers
        private void freeRotateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SetViewMode(ViewMode.FreeRotate);
        }

        private void leftToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.SetViewMode(ViewMode.Left);
        }

        private void rightToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.SetViewMode(ViewMode.Right);
        }

        private void frontToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.SetViewMode(ViewMode.Front);
        }

        private void backToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.SetViewMode(ViewMode.Back);
        }

        private void topToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.SetViewMode(ViewMode.Top);
        }

        private void bottomToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.SetViewMode(ViewMode.Bottom);
        }
        #endregion

        private void tlstiShowBoundingBox_Click(object sender, EventArgs e)
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ShowBoundingBox = !settings.ShowBoundingBox;

            tlstiShowBoundingBox.Checked = !tlstiShowBoundingBox.Checked;

            this.RefreshPreview();
        }

        /// <summary>
        /// Both the main part of the reset split button and its "Show entire object" entry land
        /// here and frame the bounding box.
        /// </summary>
        private void tlstiResetView_Click(object sender, EventArgs e)
        {
            this.ResetPreview(true);
        }

        #region animation stuff

        /// <summary>
        /// Sets the absolute time and wraps it into 0 to the animation length: with length 100, 101
        /// becomes 0 and -1 becomes 100. Without an object only the displays reset to 0, and the
        /// renderer's time is left untouched. It does not raise AnimationStateChanged.
        /// </summary>
        public void SetAnimationFrame(double time)
        {
            // No animation in the current preview object available
            if (this.currentObject == null)
            {
                this.tlstiAnimationFrame.Text = "0.0";
                this.tlstiAnimSlider.Value = 0;
                return;
            }
            this.previewHandler.Time = time;
            if (this.previewHandler.Time > currentObject.GetAnimationLength(null))
                this.previewHandler.Time = 0;
            if (this.previewHandler.Time < 0)
                this.previewHandler.Time = currentObject.GetAnimationLength(null);
            // The text keeps one decimal while the slider gets the truncated integer: time 12.7
            // shows "12.7" and puts the slider at 12. The slider's ValueChanged then sees matching
            // values and returns early.
            this.tlstiAnimationFrame.Text = this.previewHandler.Time.ToString("0.0");
            this.tlstiAnimSlider.Value = (int)this.previewHandler.Time;

            this.RefreshPreview();
        }

        /// <summary>
        /// Steps the time by delta with the same wrap as SetAnimationFrame, so playback loops: at
        /// length 100, stepping +1 from 100 gives 101, which wraps to 0. Unlike SetAnimationFrame,
        /// it announces the new time.
        /// </summary>
        private void ChangeAnimationFrame(double delta)
        {
            if (this.currentObject != null)
            {
                this.previewHandler.Time += delta;
                if (this.previewHandler.Time > currentObject.GetAnimationLength(null))
                    this.previewHandler.Time = 0;
                if (this.previewHandler.Time < 0)
                    this.previewHandler.Time = currentObject.GetAnimationLength(null);
                tlstiAnimationFrame.Text = this.previewHandler.Time.ToString("0.0");
                tlstiAnimSlider.Value = (int)previewHandler.Time;
                this.RefreshPreview();
                this.RaiseAnimationStateChanged(this.animationRunning, this.previewHandler.Time);
            }
        }

        /// <summary>
        /// tmAnim is enabled in the designer at 50 ms, so playback advances about 20 frames per
        /// second. While paused, models with effects still repaint at that rate.
        /// </summary>
        private void tmAnim_Tick(object sender, EventArgs e)
        {
            if (this.animationRunning)
                this.ChangeAnimationFrame(1);
            else if (this.hasEffects) {
                this.RefreshPreview();
            }
        }

        public void tlstiAnimationPlay_Click(object sender, EventArgs e)
        {
            this.SetAnimationRunning(!this.animationRunning);
        }

        /// <summary>
        /// Acting only on a real change keeps repeated identical states from swapping the icon or
        /// raising the event again. The icon shows pause while running and play while stopped.
        /// </summary>
        private void SetAnimationRunning(bool running)
        {
            if (running != this.animationRunning)
            {
                this.animationRunning = running;
                if (this.animationRunning)
                    this.tlstiAnimationPlay.Image = EvviRex.ObjectRenderer.Properties.Resources.media_playback_pause;
                else
                    this.tlstiAnimationPlay.Image = EvviRex.ObjectRenderer.Properties.Resources.media_playback_start;
                this.RaiseAnimationStateChanged(this.animationRunning, this.previewHandler.Time);
            }
        }


        /// <summary>
        /// Holding the forward button enables tmAnimFw, which steps one frame every 50 ms until
        /// MouseUp disables it.
        /// </summary>
        private void tlstiAnimationForward_MouseDown(object sender, MouseEventArgs e)
        {
            this.tmAnimFw.Enabled = true;
        }

        private void tlstiAnimationFrame_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter (char 13) applies the typed frame at once.
            if (e.KeyChar == (char)13)
            {
                this.tlstiAnimationFrame_Validated(sender, e);
            }
            // Rejects every key except digits, backspace (8) and '.', so Enter itself is also
            // swallowed after it was acted on above.
            e.Handled = !Char.IsDigit(e.KeyChar) && e.KeyChar != 8 && e.KeyChar != '.';
        }

        private void tlstiAnimationFrame_Validated(object sender, EventArgs e)
        {
            double frame;
            // Parses the string form of the sender; text that does not parse leaves the time
            // unchanged.
            if (double.TryParse(sender.ToString(), out frame))
            {
                this.SetAnimationFrame(frame);
            }
        }

        private void tmAnimFw_Tick(object sender, EventArgs e)
        {
            this.ChangeAnimationFrame(1.0);
        }

        private void tmAnimBw_Tick(object sender, EventArgs e)
        {
            this.ChangeAnimationFrame(-1.0);
        }

        private void tlstiAnimationForward_MouseUp(object sender, MouseEventArgs e)
        {
            this.tmAnimFw.Enabled = false;
        }

        /// <summary>
        /// Mirrors the forward button: tmAnimBw steps back one frame per tick while the button is
        /// held.
        /// </summary>
        private void tlstiAnimationBackward_MouseDown(object sender, MouseEventArgs e)
        {
            this.tmAnimBw.Enabled = true;
        }

        private void tlstiAnimationBackward_MouseUp(object sender, MouseEventArgs e)
        {
            this.tmAnimBw.Enabled = false;
        }
        #endregion

        /// <summary>
        /// Rebuilds the status label and every toggle from the stored settings. It runs at
        /// construction and after view mode, render mode and shader changes.
        /// </summary>
        private void SetButtons()
        {
            // Get all active settings parameters
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();

            // Reflect the settings 
            this.lblViewMode.Text = settings.ViewMode.ToString();
            this.tlstiShowNormals.Checked = settings.ShowNormals;
            this.tlstiShowAttachedObjects.Checked = settings.ShowAttachedObjects;
            this.tlstiShowParticleEffect.Checked = settings.ShowParticleEffects;
            this.tlstiShowGrid.Checked = settings.ShowGrid;
            this.tlstiShowBoundingBox.Checked = settings.ShowBoundingBox;
            this.tstiShowCrashBoxes.Checked = settings.ShowCrashBoxes;
            this.tlstiShowBones.Checked = settings.ShowBones;
            this.tlstiShowCFGPoints.Checked = settings.ShowCFGPoints;
            this.tlstiShowShadows.Checked = settings.ShowShadows;
            this.tlstiShowGround.Checked = settings.ShowGround;
            this.tlstiShowSpotLights.Checked = settings.ShowSpotLights;
            this.tlstiCameraLight.Checked = settings.LightInCamera;
            // The render-mode buttons act as a radio group: all are cleared, then only the one
            // matching the current RenderMode is checked.
            this.tlstiWireframe.Checked = false;
            this.tlstiColoured.Checked = false;
            this.tlstiTextured.Checked = false;
            this.tlstiNightTexture.Checked = false;
            this.tlstiNormalInspect.Checked = false;
            this.tlstiInspectTexMap.Checked = false;
            this.tlistBoneWeightInspect.Checked = false;
            if (settings.RenderMode == RenderMode.Wireframe) { tlstiWireframe.Checked = true; }
            if (settings.RenderMode == RenderMode.Colored) { tlstiColoured.Checked = true; }
            if (settings.RenderMode == RenderMode.Textured) { tlstiTextured.Checked = true; }
            if (settings.RenderMode == RenderMode.Textured_Night) { tlstiNightTexture.Checked = true; }
            if (settings.RenderMode == RenderMode.Normal_Inspect) { tlstiNormalInspect.Checked = true; }
            if (settings.RenderMode == RenderMode.TexMap_Inspect) { tlstiInspectTexMap.Checked = true; }
            if (settings.RenderMode == RenderMode.BoneWeight_Inspect) { tlistBoneWeightInspect.Checked = true; }

            // When the simple shader is forced, the complex-shader button is disabled and
            // unchecked whatever ComplexShader holds.
            if (settings.ForceSimpleShader)
            {
                this.tlstiComplexShader.Enabled = false;
                this.tlstiComplexShader.Checked = false;
            }
            else
            {
                this.tlstiComplexShader.Enabled = true;
                this.tlstiComplexShader.Checked = settings.ComplexShader;
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Display")]
        [System.ComponentModel.Description("Show the toolbar at the top of the preview")]
        public bool ShowToolbar
        {
            get
            {
                return this.tlstView.Visible;
            }
            set
            {
                this.tlstView.Visible = value;
                // The animation strip is shown only together with the main toolbar, so changing
                // this property re-runs that check.
                this.CheckAnimationToolbar();
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Display")]
        [System.ComponentModel.Description("Show the statusbar at the bottom of the preview")]
        public bool ShowStatusBar
        {
            get
            {
                return this.statusStrip1.Visible;
            }
            set
            {
                this.statusStrip1.Visible = value;
            }
        }

        private void tlstiShowParticleEffect_Click(object sender, EventArgs e) {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ShowParticleEffects = !settings.ShowParticleEffects;

            tlstiShowParticleEffect.Checked = !tlstiShowParticleEffect.Checked;

            this.RefreshPreview();
        }

        private void tlstiAnimSlider_ValueChanged(object sender, EventArgs e)
        {
            // A slider value that already matches the current time was set from code, not by the user.
            if (this.currentObject != null && (int)this.previewHandler.Time == this.tlstiAnimSlider.Value)
            {
                return;
            }

            // A value set by the user becomes the new time and is announced. With no object,
            // SetAnimationFrame only resets the displays, yet the value is still raised.
            this.SetAnimationFrame(this.tlstiAnimSlider.Value);
            this.RaiseAnimationStateChanged(this.animationRunning, this.tlstiAnimSlider.Value);
        }

        private void tlstiShowShadows_Click(object sender, EventArgs e)
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ShowShadows = !settings.ShowShadows;

            tlstiShowShadows.Checked = !tlstiShowShadows.Checked;

            this.RefreshPreview();
        }

        /// <summary>
        /// Does nothing when the requested mode is already active, so clicking the render button
        /// that is already checked neither rewrites settings nor repaints.
        /// </summary>
        public void UpdateRenderMode(RenderMode newMode)
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            if (settings.RenderMode != newMode)
            {
                settings.RenderMode = newMode;

                this.SetButtons();
                this.RefreshPreview();
            }
        }

        private void tlstiWireframe_Click(object sender, EventArgs e)
        {
            this.UpdateRenderMode(RenderMode.Wireframe);
        }

        private void tlstiColoured_Click(object sender, EventArgs e)
        {
            this.UpdateRenderMode(RenderMode.Colored);
        }


        private void tlstiTextured_Click(object sender, EventArgs e)
        {
            this.UpdateRenderMode(RenderMode.Textured);
        }

        private void tlistNightTexture_Click(object sender, EventArgs e)
        {
            this.UpdateRenderMode(RenderMode.Textured_Night);
        }

        private void tlstiNormalInspect_Click(object sender, EventArgs e)
        {
            this.UpdateRenderMode(RenderMode.Normal_Inspect);
        }

        private void tlstiInspectTexMap_Click(object sender, EventArgs e)
        {
            this.UpdateRenderMode(RenderMode.TexMap_Inspect);
        }

        /// <summary>
        /// The "Default view" entry resets without the bounding box, so the renderer's default
        /// camera applies.
        /// </summary>
        private void defaultViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ResetPreview(false);
        }

        private void tlstiAdjustLightDirection_Click(object sender, EventArgs e)
        {
            // The light-direction strip is visible exactly while this button is checked.
            this.tlstiAdjustLightDirection.Checked = !this.tlstiAdjustLightDirection.Checked;
            this.tlstLightDirection.Visible = this.tlstiAdjustLightDirection.Checked;
        }

        private void sldLightAzimuth_ValueChanged(object sender, EventArgs e)
        {
            // These sliders write Renderer3DSettings.Default directly instead of going through the
            // wrapper, as integers up to the maxima set in the constructor.
            Renderer3DSettings.Default.LightAzimuth = sldLightAzimuth.Value;
            this.RefreshPreview();
        }

        private void sldLightElevation_ValueChanged(object sender, EventArgs e)
        {
            Renderer3DSettings.Default.LightElevation = sldLightElevation.Value;
            this.RefreshPreview();
        }

        private void tlstiShowGround_Click(object sender, EventArgs e)
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ShowGround = !settings.ShowGround;

            tlstiShowGround.Checked = !tlstiShowGround.Checked;

            this.RefreshPreview();
        }

        /// <summary>
        /// Pushes the model again at Materials level and then forces the textures to be loaded
        /// again before the repaint.
        /// </summary>
        private void tlstiReloadTextures_Click(object sender, EventArgs e) {
            this.previewHandler.SetObjectModel(this.currentObject, ObjectChangeLevel.Materials);
            this.previewHandler.ForceTextureReload();
            this.RefreshPreview();
        }

        #region image generation

        /// <summary>
        /// Generates an image, depending on the object and the settings given.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="filepath"></param>
        /// <param name="writeFormat"></param>
        /// <param name="rotateStep"></param>
        public void OnGenerateImage(object obj, int width, int height, string filepath, int writeFormat, double rotateStep)
        {
            // Setup dimensions as specified, set object and rendering settings
            this.imageHandler.UpdateAspectRatio(width, height);
            // The direct cast throws InvalidCastException if obj is not an ObjectModel; the image
            // renderer receives it at LOD level.
            this.imageHandler.SetObjectModel((EvviRex.ObjectModel3D.ObjectModel)obj, ObjectChangeLevel.LOD);

            // writeFormat is cast to the write-format enum, and the enum's string form becomes the
            // file extension.
            var tw = new EvviRex.TextureWriter.AllTextureWriter();
            var fm = (EvviRex.TextureObject.TextureFormatWrite)writeFormat;

            // check if we need to rotate the object during export. Each image then gets its step number as suffix.
            if (rotateStep > 0)
            {
                // The step count is 360 / rotateStep rounded by Convert.ToInt32. A step of 45
                // gives 8 images, filepath_00 to filepath_07. A step of 7 gives about 51.43, so 51
                // images.
                var steps = Convert.ToInt32(360 / rotateStep);

                for (var i = 0; i < steps; i++)
                {
                    var ti = this.imageHandler.PaintToTextureImage(width, height);
                    var fp = string.Format("{0}_{1:00}.{2}", filepath, i, fm);
                    tw.Write(ti, fp, fm);
                    // The object turns after each capture, so image i shows the model rotated by i
                    // * rotateStep from its starting pose.
                    this.imageHandler.RotateObject(rotateStep);
                }
            }
            else
            {
                // One render
                var ti = this.imageHandler.PaintToTextureImage(width, height);
                // Without rotation, a single file named filepath plus the format extension is
                // written.
                var fp = string.Format("{0}.{1}", filepath, fm);
                tw.Write(ti, fp, fm);
            }

            // Release the object from the image handler
            this.imageHandler.SetObjectModel(null, ObjectChangeLevel.Complete);
        }
        #endregion

        private void previewControl_ClientSizeChanged(object sender, EventArgs e)
        {
            RefreshPreview();
        }

        private void tlstiLODs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only announces the chosen LOD; the model changes when the value comes back through
            // OnDisplayLODChanged and ChangeLOD.
            this.RaiseDisplayLODChanged((int)tlstiLODs.SelectedItem);
        }

        private void tlstiLiveries_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the -1 index left after the list is cleared, and skips a selection equal to
            // the active livery, such as the one UpdateLiveriesList sets.
            if(tlstiLiveries.SelectedIndex > -1 && this.currentObject.ActiveLivery != this.tlstiLiveries.SelectedIndex)
            {
                this.currentObject.ActiveLivery = this.tlstiLiveries.SelectedIndex;
                // A livery change swaps materials, so the model is pushed again at Materials level
                // before the repaint.
                this.previewHandler.SetObjectModel(this.currentObject, ObjectChangeLevel.Materials);
                this.RefreshPreview();
            }
        }

        private void TlstiComplexShaderClick(object sender, EventArgs e)
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ComplexShader = !settings.ComplexShader;

            // SetButtons derives the button state from the setting and also applies the
            // ForceSimpleShader override.
            SetButtons();
            this.RefreshPreview();
        }

        private void TlstiShowBonesClick(object sender, EventArgs e)
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ShowBones = !settings.ShowBones;

            this.tlstiShowBones.Checked = !this.tlstiShowBones.Checked;

            this.RefreshPreview();
        }

        private void TlistBoneWeightRenderModeClick(object sender, EventArgs e)
        {
            this.UpdateRenderMode(RenderMode.BoneWeight_Inspect);
        }

        private void TlstiShowCFGPointsClick(object sender, EventArgs e)
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ShowCFGPoints = !settings.ShowCFGPoints;

            this.tlstiShowCFGPoints.Checked = !this.tlstiShowCFGPoints.Checked;

            this.RefreshPreview();
        }

        private void TlstiShowSpotLightsClick(object sender, EventArgs e)
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.ShowSpotLights = !settings.ShowSpotLights;

            this.tlstiShowSpotLights.Checked = !this.tlstiShowSpotLights.Checked;

            this.RefreshPreview();
        }

        private void tlstiCameraLight_Click(object sender, EventArgs e)
        {
            Renderer3DSettingsWrapper settings = new Renderer3DSettingsWrapper();
            settings.LightInCamera = !settings.LightInCamera;

            this.tlstiCameraLight.Checked = !this.tlstiCameraLight.Checked;

            this.RefreshPreview();
        }

        /// <summary>
        /// Writes the chosen layout onto the current model and repaints; with no model the
        /// selection has no effect.
        /// </summary>
        private void tlstiPBRLayout_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.currentObject != null)
            {
                this.currentObject.PBRLayoutStyle = (EvviRex.ObjectModel3D.PBRLayoutStyle)this.tlstiPBRLayout.SelectedItem;
                this.RefreshPreview();
            }
        }
    }
}
