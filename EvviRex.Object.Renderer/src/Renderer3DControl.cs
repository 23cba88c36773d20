/*
 * Hosts an OpenGL preview of an object model in a user control and connects toolbar buttons,
 * keyboard shortcuts and cross-component events to three Renderer3D instances that share one GL
 * control. The preview instance paints the control. The select instance gets the same mouse and
 * key input, so picking follows the view. The image instance is driven only by OnGenerateImage to
 * write images to disk. Most display state lives in Renderer3DSettings.Default: handlers flip a
 * setting, mirror it on a button and repaint. Incoming events update the model or the renderers
 * without echoing, while user actions raise outgoing events, and InitializeHandlers must run
 * before input or object changes arrive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using OpenTK.GLControl;
using OpenTK.Graphics.OpenGL;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Texture.Object;
using EvviRex.Texture.Writer;
using EvviRex.Utils;

namespace EvviRex.Object.Renderer;

public partial class Renderer3DControl : UserControl, IReceiveObjectChanged, IReceiveHighlightMaterial, IReceiveSelectedNodesChanged,
                                         IReceiveDisplayLod, IReceiveAnimationState, ITransmitAnimationState, IReceiveGenerateImage,
                                         ITransmitDisplayLod, IReceiveRendererStateChanged, ITransmitRepresentation, IReceiveRepresentation
{
    //Handlers
    private Renderer3D _previewHandler;
    /// <summary>
    /// Used only by OnGenerateImage and attached to no control events, so loading a model into it
    /// leaves the on-screen preview untouched.
    /// </summary>
    private Renderer3D _imageHandler;
    /// <summary>
    /// Gets the same mouse and key input as the preview renderer and is kept in step with it for
    /// model, time, view and interaction mode, but it is not attached to Paint.
    /// </summary>
    private Renderer3D _selectHandler;

    /// <summary>
    /// Kept only to hand to the visibility conditions window.
    /// </summary>
    private IRendererState      _rendererState;
    /// <summary>
    /// Null until OnObjectChanged receives an ObjectModel, and set back to null when the incoming
    /// object is of another type.
    /// </summary>
    private ObjectModel  _currentObject;
    /// <summary>
    /// Toggled by the play button or by incoming animation events; while true, each tmAnim tick
    /// advances one frame.
    /// </summary>
    private bool                _animationRunning;
    /// <summary>
    /// Cached in OnObjectChanged so the 50 ms animation timer can cheaply decide whether particle
    /// effects need continuous repaints.
    /// </summary>
    private bool                _hasEffects;

    /// <summary>
    /// Builds the designer layout, then loads the saved light values into the sliders and up-down
    /// controls; renderers are not created here, so InitializeHandlers must follow.
    /// </summary>
    public Renderer3DControl()
    {
        // Must run first, because every control used below and its event wiring is created here.
        // From this point, setting a control's value already raises its change handler.
        InitializeComponent();

        // make sure the GLControl is current
        previewControl.MakeCurrent();

        // Subscribed before InitializeHandlers adds the renderers' key handlers, so on each key
        // event these mode switches run before the renderers see the key.
        previewControl.KeyPress += PreviewControlOnKeyPress;
        previewControl.KeyUp      += PreviewControlOnKeyUp;
                                                                                    
        //Hide animation toolbar
        toolstripAnimation.Visible = false;

        // hide light interaction toolbar
        toolstripLightDirection.Visible = false;

        // Azimuth tops out at 360 and elevation at 90; Convert.ToInt32 rounds the stored settings
        // to whole numbers before they reach the sliders.
        sldLightAzimuth.SetMaximum(360);
        sldLightAzimuth.Value   = Convert.ToInt32(Renderer3DSettings.Default.LightAzimuth);
        sldLightElevation.SetMaximum(90);
        sldLightElevation.Value = Convert.ToInt32(Renderer3DSettings.Default.LightElevation);

        numDiffuseLightStrength.NumericUpDownControl.DecimalPlaces = 1;
        // The decimal is built from its bit layout: value 1 with scale 1 in the flags word (65536
        // is 1 shifted left by 16). This gives a step of 0.1, matching the single decimal place.
        numDiffuseLightStrength.NumericUpDownControl.Increment = new decimal(new[] { 1, 0, 0, 65536 });
        numDiffuseLightStrength.NumericUpDownControl.Value = Convert.ToDecimal(Renderer3DSettings.Default.DiffuseLightStrength);

        numAmbientLightStrength.NumericUpDownControl.DecimalPlaces = 1;
        numAmbientLightStrength.NumericUpDownControl.Increment = new decimal(new[] { 1, 0, 0, 65536 });
        numAmbientLightStrength.NumericUpDownControl.Value = Convert.ToDecimal(Renderer3DSettings.Default.AmbientLightStrength);

        // Item order fixes the default, since index 0 is selected below; that selection's handler
        // returns early because no object is loaded yet.
        cmbTextureLayout.Items.Add(TextureLayoutStyle.FS_P3D);
        cmbTextureLayout.Items.Add(TextureLayoutStyle.MSFS);
        cmbTextureLayout.Items.Add(TextureLayoutStyle.glTF);
        cmbTextureLayout.Items.Add(TextureLayoutStyle.XPlane);
        cmbTextureLayout.SelectedIndex = 0;

        // Registers with the shared distributor so the IReceive* methods start getting calls; the
        // finalizer and UnRegisterEventDistributor undo it.
        EventDistributor.Instance.RegisterComponent(this);

        // Aligns every check state with the persisted settings. The toggle handlers below flip the
        // setting and the button separately and rely on them starting in sync.
        SetButtons();
    }

    /// <summary>
    /// Creates the three renderers on the same GL control and attaches them to its events.
    /// Subscription order decides call order: the preview renderer runs first, then the select
    /// renderer, and on MouseDown the focus handler runs last.
    /// </summary>
    public void InitializeHandlers(ITextureCache   textureCache,
                                          IErrorReporter  errorReporter,
                                          IRendererState  rendererState,
                                          IAllObjectReader allObjectReader)
    {
        // Stored so the visibility window opened later gets the same state object that is passed
        // to the renderers.
        _rendererState = rendererState;

        //Preview handler is the main event handler
        _previewHandler = new Renderer3D(previewControl, textureCache, errorReporter, rendererState, allObjectReader, true);

        //MouseEventHandling for it
        previewControl.MouseMove  += _previewHandler.MouseMove;
        previewControl.MouseDown  += _previewHandler.MouseDown;
        previewControl.MouseUp    += _previewHandler.MouseUp;
        previewControl.MouseWheel += _previewHandler.MouseWheel;
        previewControl.KeyPress   += _previewHandler.KeyPress;
        previewControl.KeyUp      += _previewHandler.KeyUp;
        // Only the preview renderer paints the control; every RefreshPreview call in this class
        // ends up here.
        previewControl.Paint      += _previewHandler.Paint;

        //Select renderer
        _selectHandler = new Renderer3D(previewControl, textureCache, errorReporter, rendererState, allObjectReader, false) { IsSelectRenderer = true };

        //MouseEventHandling for it
        previewControl.MouseMove  += _selectHandler.MouseMove;
        // Same input as the preview renderer, so the select renderer's camera moves with the
        // visible one.
        previewControl.MouseDown  += _selectHandler.MouseDown;
        previewControl.MouseUp    += _selectHandler.MouseUp;
        previewControl.MouseWheel += _selectHandler.MouseWheel;
        previewControl.KeyPress   += _selectHandler.KeyPress;
        previewControl.KeyUp      += _selectHandler.KeyUp;

        //Image handler will be used from outside
        _imageHandler = new Renderer3D(previewControl, textureCache, errorReporter, rendererState, allObjectReader, false);

        // Added after both renderers' MouseDown, so focus moves to this control once they have
        // handled the press.
        previewControl.MouseDown += PreviewControlOnMouseDown;

        // Needs both renderers to exist, which is why the initial mode is set here and not in the
        // constructor.
        SetInteractionMode(InteractionMode.Navigate);
    }

    private void PreviewControlOnMouseDown(object sender, MouseEventArgs e)
    {
        Focus();
    }

    /// <summary>
    /// Releasing a mode key returns to navigation, so add-light, select, update and add-effect act
    /// only while their key is held. Releasing R or M clears the move or rotate sub-mode. KeyCode
    /// ignores case, unlike the KeyPress switch.
    /// </summary>
    private void PreviewControlOnKeyUp(object sender, KeyEventArgs e)
    {
        switch (e.KeyCode)
        {
            case Keys.E:
            {
                SetInteractionMode(InteractionMode.Navigate);
                break;
            }
            case Keys.S:
            {
                SetInteractionMode(InteractionMode.Navigate);
                break;
            }
            case Keys.U:
            {
                SetInteractionMode(InteractionMode.Navigate);
                break;
            }
            case Keys.R:
            {
                SetInteractionSubMode(InteractionSubMode.None);
                break;
            }
            case Keys.M:
            {
                SetInteractionSubMode(InteractionSubMode.None);
                break;
            }
            case Keys.L:
            {
                SetInteractionMode(InteractionMode.Navigate);
                break;
            }
        }
    }

    /// <summary>
    /// Matches lowercase characters only, so with Shift or Caps Lock no mode is entered, although
    /// KeyUp still resets to navigation. 'f' toggles precise control and has no KeyUp counterpart.
    /// </summary>
    private void PreviewControlOnKeyPress(object sender, KeyPressEventArgs e)
    {
        switch (e.KeyChar)
        {
            case 'l':
            {
                SetInteractionMode(InteractionMode.AddLight);
                break;
            }
            case 's':
            {
                SetInteractionMode(InteractionMode.Select);
                break;
            }
            case 'u':
            {
                SetInteractionMode(InteractionMode.Update);
                break;
            }
            case 'e':
            {
                SetInteractionMode(InteractionMode.AddEffect);
                break;
            }
            case 'm':
            {
                SetInteractionSubMode(InteractionSubMode.Move);
                break;
            }
            case 'r':
            {
                SetInteractionSubMode(InteractionSubMode.Rotate);
                break;
            }
            case 'f':
            {
                // Passes null event args, which CmdPreciseControlClick does not read.
                CmdPreciseControlClick(this, null);
                break;
            }
        }
    }

    /// <summary>
    /// Removes only this control; UnRegisterEventDistributor also removes the preview and image
    /// renderers.
    /// </summary>
    ~Renderer3DControl()
    {
        EventDistributor.Instance.UnRegisterComponent(this);
    }

    /// <summary>
    /// Removes this control plus the preview and image renderers from the distributor.
    /// </summary>
    public void UnRegisterEventDistributor()
    {
        EventDistributor.Instance.UnRegisterComponent(this);
        EventDistributor.Instance.UnRegisterComponent(_previewHandler);
        EventDistributor.Instance.UnRegisterComponent(_imageHandler);
    }

    /// <summary>
    /// Outgoing notifications raised on user actions; DisableStateChangeEvents clears every
    /// subscriber at once.
    /// </summary>
    public event AnimationState    AnimationStateChanged;
    public event DisplayLod        DisplayLodChanged;
    public event Representation    RepresentationChanged;

    /// <summary>
    /// Raises the representation changed event.
    /// </summary>
    /// <param name="representation">Representation index</param>
    private void RaiseRepresentationChanged(int representation)
    {
        RepresentationChanged?.Invoke(representation);
    }

    /// <summary>
    /// Raises the display lod changed event.
    /// </summary>
    /// <param name="lod">Lod to display</param>
    private void RaiseDisplayLodChanged(int lod)
    {
        DisplayLodChanged?.Invoke(lod);
    }

    /// <summary>
    /// The null-conditional invoke makes raising with no subscribers a no-op.
    /// </summary>
    private void RaiseAnimationStateChanged(bool running, double time)
    {
        AnimationStateChanged?.Invoke(running, time);
    }

    /// <summary>
    /// Reports the top strip's visibility; hidden from designer serialization so the value is not
    /// written into a parent's designer code.
    /// </summary>
    [Browsable(true)]
    [Category("Display")]
    [Description("Show the toolbar at the top of the preview")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool ShowToolbar
    {
        get { return toolstripObjectHow.Visible; }
        set
        {
            toolstripObjectHow.Visible     = value;
            toolstripPreviewConfig.Visible = value;
            toolstripObjectWhat.Visible    = value;
            // Re-evaluated because the animation strip is only shown while the main toolbars are.
            CheckAnimationToolbar();
        }
    }

    /// <summary>
    /// Assigning null inside the class drops all handlers, so later Raise* calls do nothing until
    /// something subscribes again.
    /// </summary>
    public void DisableStateChangeEvents()
    {
        RepresentationChanged = null;
        DisplayLodChanged     = null;
        AnimationStateChanged = null;
    }

    /// <summary>
    /// Called if the animation state changes from a receiving event.
    /// </summary>
    /// <param name="running">Animation running</param>
    /// <param name="time">Current animation time</param>
    public void OnAnimationStateChanged(bool running, double time)
    {
        // SetAnimationRunning raises AnimationStateChanged only when running actually changes, and
        // SetAnimationFrame never raises. An incoming time alone is therefore not sent back out.
        SetAnimationRunning(running);
        SetAnimationFrame(time);
    }

    /// <summary>
    /// Called if the representation changes from a receiving event.
    /// </summary>
    /// <param name="representation">Representation index</param>
    public void OnRepresentationChanged(int representation)
    {
        // Passes false so a representation received from elsewhere is not raised again.
        ActivateRepresentation((NodeRepresentation)representation, false);
    }

    /// <summary>
    /// Called if the lod changes from a receiving event.
    /// </summary>
    /// <param name="lod">Lod</param>
    public void OnDisplayLodChanged(int lod)
    {
        ChangeLod(lod);
    }

    /// <summary>
    /// Highlights go to the preview renderer only. Reapplying the model with
    /// MaterialHighlightChange lets it pick up the new lists before the repaint.
    /// </summary>
    public void OnHighlightMaterialChanged(List<object> mats, List<object> secMats)
    {
        _previewHandler.HighlightedMaterials          = mats;
        _previewHandler.SecondaryHighlightedMaterials = secMats;
        _previewHandler.SetObjectModel(_currentObject, ObjectChangeLevel.MaterialHighlightChange, true);
        RefreshPreview();
    }

    public void OnSelectedNodesChanged(List<object> nodes, bool highlight, object sender)
    {
        // Skips notifications this control sent itself.
        if (sender == this)
        {
            return;
        }

        // The same list instance goes to both renderers. When highlighting is switched off, only
        // the preview renderer is cleared, and only if it had any, which avoids a needless
        // repaint.
        if (highlight)
        {
            _previewHandler.HighlightedNodes = nodes;
            _selectHandler.HighlightedNodes  = nodes;
            RefreshPreview();
        }
        else if (_previewHandler.HasHighlightedNodes)
        {
            _previewHandler.HighlightedNodes = new List<object>();
            RefreshPreview();
        }
    }

    public void OnRendererStateChanged()
    {
        RefreshPreview();
    }

    /// <summary>
    /// Does nothing without an object, so the animation strip keeps whatever visibility it had.
    /// </summary>
    private void CheckAnimationToolbar()
    {
        if (_currentObject == null)
        {
            return;
        }

        if (_currentObject.HasAnimation() && ShowToolbar)
        {
            toolstripAnimation.Visible = true;
            // Changes the strip's z-order, which affects where it lands among the other docked
            // strips; the slider maximum follows the animation length.
            toolstripAnimation.BringToFront();
            sldAnimation.SetMaximum(_currentObject.GetAnimationLength());
        }
        else
        {
            toolstripAnimation.Visible = false;
        }
    }

    /// <summary>
    /// Call if the object to render changes.
    /// Updates this view.
    /// </summary>
    /// <param name="obj">New object</param>
    public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
    {
        // With previews disabled the whole update is skipped, so _currentObject keeps the previous
        // model and no lists are rebuilt.
        if (!Renderer3DSettings.Default.PreviewEnabled)
        {
            return;
        }
            
        // A non-ObjectModel argument becomes null here and is passed to both renderers as null.
        _currentObject = obj as ObjectModel;

        _previewHandler.SetObjectModel(_currentObject, level, true);
        _selectHandler.SetObjectModel(_currentObject, level, false);
        // The select renderer's aspect ratio is refreshed from the control size on every change.
        _selectHandler.UpdateAspectRatio(previewControl.Width, previewControl.Height);

        // Only a new object has its active representation validated; other levels keep whatever
        // the model holds.
        if (level == ObjectChangeLevel.NewObject && _currentObject != null)
        {
            CheckActiveRepresentation();
        }

        // Geometry, texture-refresh and minor changes leave the representation, LOD and livery
        // lists alone. Any other level rebuilds them and may raise representation and LOD events.
        if (level != ObjectChangeLevel.GeometryChanged &&
            level != ObjectChangeLevel.MaterialChangedTextureRefresh &&
            level != ObjectChangeLevel.MinorChange)
        {
            UpdateRepresentationButtons();
            UpdateLodList();
            UpdateLiveriesList();
        }

        if (_currentObject != null)
        {
            // Setting the combo fires CmbTextureLayoutSelectedIndexChanged when the index changes,
            // which writes the same value back to the model and repaints.
            cmbTextureLayout.SelectedItem = _currentObject.TextureLayoutStyle;
            _hasEffects = _currentObject.HasEffects();
        }
        else
        {
            _hasEffects = false;
        }

        // Runs near the end so the animation strip and slider maximum reflect the new object.
        CheckAnimationToolbar();
        RefreshPreview();
    }

    /// <summary>
    /// Checks if the current active representation is still in the list.
    /// If not, then sets the first representation as active.
    /// </summary>
    private void CheckActiveRepresentation()
    {
        var representations = _currentObject.GetRepresentations();
        // Keeps the active representation while it is still listed. An empty list leaves it
        // unchanged; otherwise the first listed one is chosen.
        if (representations.Count > 0 && !representations.Contains(_currentObject.ActiveRepresentation))
        {
            _currentObject.ActiveRepresentation = representations[0];
        }
    }

    /// <summary>
    /// Updates the enable states of the representation buttons.
    /// </summary>
    private void UpdateRepresentationButtons()
    {
        // Records the previously checked button as 0, 1 or 2 for external, internal and shadow, or
        // -1 when none was checked. The value is later compared with the representation's integer
        // value, so the two numberings must line up.
        var oldRep = -1;
        if (cmdExternalRepresentation.Checked)
        {
            oldRep = 0;
        }
        else if (cmdInternalRepresentation.Checked)
        {
            oldRep = 1;
        }
        else if (cmdShadowRepresentation.Checked)
        {
            oldRep = 2;
        }

        // All buttons start disabled and unchecked, so representations the model lacks stay
        // unavailable.
        cmdExternalRepresentation.Enabled = false;
        cmdInternalRepresentation.Enabled = false;
        cmdShadowRepresentation.Enabled   = false;
        cmdExternalRepresentation.Checked = false;
        cmdInternalRepresentation.Checked = false;
        cmdShadowRepresentation.Checked   = false;

        if (_currentObject != null)
        {
            var representations = _currentObject.GetRepresentations();
            if (representations.Contains(NodeRepresentation.External))
            {
                cmdExternalRepresentation.Enabled = true;
            }
            if (representations.Contains(NodeRepresentation.Internal))
            {
                cmdInternalRepresentation.Enabled = true;
            }
            if (representations.Contains(NodeRepresentation.Shadow))
            {
                cmdShadowRepresentation.Enabled = true;
            }

            // Re-checks the matching button without raising, then raises once below if the checked
            // representation changed. Example: a first load with no button checked leaves -1, so a
            // model whose active representation has value 0 raises the event.
            ActivateRepresentation(_currentObject.ActiveRepresentation, false);
            if (oldRep != (int)_currentObject.ActiveRepresentation)
            {
                //Should raise event even if activation comes from the model
                RaiseRepresentationChanged((int)_currentObject.ActiveRepresentation);
            }
        }
    }

    /// <summary>
    /// Activates the rendering of a representation.
    /// </summary>
    /// <param name="representation">Representation to render</param>
    /// <param name="raiseChangeEvent">Raise an event signaling the change</param>
    private void ActivateRepresentation(NodeRepresentation representation, bool raiseChangeEvent = true)
    {
        // Keeps the three buttons mutually exclusive.
        switch (representation)
        {
            case NodeRepresentation.External:
            {
                cmdExternalRepresentation.Checked = true;
                cmdInternalRepresentation.Checked = false;
                cmdShadowRepresentation.Checked   = false;
                    
                break;
            }

            case NodeRepresentation.Internal:
            {
                cmdExternalRepresentation.Checked = false;
                cmdInternalRepresentation.Checked = true;
                cmdShadowRepresentation.Checked   = false;
                    
                break;
            }

            case NodeRepresentation.Shadow:
            {
                cmdExternalRepresentation.Checked = false;
                cmdInternalRepresentation.Checked = false;
                cmdShadowRepresentation.Checked   = true;
                    
                break;
            }
        }

        if (raiseChangeEvent)
        {
            RaiseRepresentationChanged((int)representation);
        }

        // Nothing is stored without a current object, and this is also reached from
        // OnRepresentationChanged. A value without a matching button leaves all three unchecked
        // but is still stored.
        if (_currentObject != null)
        {
            _currentObject.ActiveRepresentation = representation;
        }
        // The LOD list depends on the active representation, so it is rebuilt after every switch.
        UpdateLodList();
        RefreshPreview();
    }

    private void UpdateLodList()
    {
        // Clearing drops any selection; the null check in CmbLodSelectedIndexChanged keeps that
        // from raising a LOD event.
        cmbLod.Items.Clear();

        if (_currentObject != null)
        {
            var lods = _currentObject.GetLods(true, null, true, _currentObject.ActiveRepresentation);
            foreach (var lod in lods)
            {
                cmbLod.Items.Add(lod);
            }

            // Prefers the model's active LOD, otherwise picks the last entry. Example: LODs [0, 1,
            // 2] with active LOD 5 select index 2; an empty list gives index -1, meaning no
            // selection. Selecting raises DisplayLodChanged but does not write ActiveLod;
            // UpdateLod does that.
            if (lods.Contains(_currentObject.ActiveLod))
            {
                cmbLod.SelectedItem = _currentObject.ActiveLod;
            }
            else
            {
                cmbLod.SelectedIndex = (lods.Count - 1);
            }
        }
    }

    private void UpdateLiveriesList()
    {
        cmbLivery.Items.Clear();

        if (_currentObject != null)
        {
            // Without liveries the combo is emptied and disabled. With a null object it is
            // emptied, but its enabled state stays as it was.
            if (_currentObject.Liveries.Count == 0)
            {
                cmbLivery.Enabled = false;
                return;
            }

            foreach (var livery in _currentObject.Liveries)
            {
                cmbLivery.Items.Add(livery);
            }

            // Selecting the model's own index makes CmbLiverySelectedIndexChanged see no
            // difference, so no texture reload is triggered.
            cmbLivery.SelectedIndex = _currentObject.ActiveLiveryIndex;
            cmbLivery.Enabled       = true;
        }
    }

    /// <summary>
    /// As in the other show toggles, the setting and the button are flipped independently and stay
    /// matched only because SetButtons aligned them at start.
    /// </summary>
    private void CmdShowAttachedObjectsClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.ShowAttachedObjects = !Renderer3DSettings.Default.ShowAttachedObjects;
        cmdShowAttachedObjects.Checked = !cmdShowAttachedObjects.Checked;
        RefreshPreview();
    }

    public void ToggleGrid()
    {
        Renderer3DSettings.Default.ShowGrid = !Renderer3DSettings.Default.ShowGrid;
        cmdShowGrid.Checked = !cmdShowGrid.Checked;
        RefreshPreview();
    }
        
    public void ToggleAttachedObjects()
    {
        Renderer3DSettings.Default.ShowAttachedObjects = !Renderer3DSettings.Default.ShowAttachedObjects;
        cmdShowAttachedObjects.Checked = !cmdShowAttachedObjects.Checked;
        RefreshPreview();
    }

    public void ToggleNormals()
    {
        Renderer3DSettings.Default.ShowNormals = !Renderer3DSettings.Default.ShowNormals;
        cmdShowNormals.Checked = !cmdShowNormals.Checked;
        RefreshPreview();
    }

    /// <summary>
    /// Acts only while the play button is enabled and reuses the click handler.
    /// </summary>
    public void ToggleAnimation()
    {
        if (cmdAnimationPlay.Enabled)
        {
            CmdAnimationPlayClick(this, null);
        }
    }

    public void ResetView()
    {
        ResetPreview(true);
    }

    /// <summary>
    /// Writes the ground axis and offset straight into the shared settings and repaints; no button
    /// reflects these values.
    /// </summary>
    public void SetGroundParameters(Axis axis, double offset)
    {
        Renderer3DSettings.Default.GroundUp     = axis;
        Renderer3DSettings.Default.GroundOffset = offset;
        RefreshPreview();
    }

    public void ToggleGround()
    {
        Renderer3DSettings.Default.ShowGround = !Renderer3DSettings.Default.ShowGround;
        cmdShowGround.Checked = !cmdShowGround.Checked;
        RefreshPreview();
    }

    private void CmdShowGridClick(object sender, EventArgs e)
    {
        ToggleGrid();
    }

    private void CmdShowNormalsClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.ShowNormals = !Renderer3DSettings.Default.ShowNormals;
        // Unlike the other toggles, the check state is read back from the setting, so it realigns
        // even if the two had diverged.
        cmdShowNormals.Checked                 = Renderer3DSettings.Default.ShowNormals;
        RefreshPreview();
    }

    private void CmdShowCrashBoxesClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.ShowCrashBoxes = !Renderer3DSettings.Default.ShowCrashBoxes;
        cmdShowCrashBoxes.Checked                 = !cmdShowCrashBoxes.Checked;
        RefreshPreview();
    }

    /// <summary>
    /// Items are the ints added by UpdateLodList, so the cast holds; ActiveLod is written only
    /// while something is selected.
    /// </summary>
    private void UpdateLod()
    {
        if (cmbLod.SelectedItem != null)
        {
            _currentObject.ActiveLod = (Int32)cmbLod.SelectedItem;
            RefreshPreview();
        }
    }

    /// <summary>
    /// With useBoundingBox, the camera is fitted to the model's bounding box at time 0; otherwise
    /// each renderer returns to its default view. Both renderers are reset so picking matches the
    /// visible view.
    /// </summary>
    private void ResetPreview(bool useBoundingBox)
    {
        if (_currentObject != null)
        {
            if (useBoundingBox)
            {
                _previewHandler.ResetView(_currentObject.GetBoundingBox(0d, true));
                _selectHandler.ResetView(_currentObject.GetBoundingBox(0d, true));
            }
            else
            {
                _previewHandler.ResetView();
                _selectHandler.ResetView();
            }
                
        }

        // Repaints even when no object is loaded.
        RefreshPreview();
    }

    private void RefreshPreview()
    {
        previewControl.Refresh();
    }

    /// <summary>
    /// Check marks are rebuilt from the setting each time the menu opens, not on every change.
    /// </summary>
    private void CmdViewModeDropDownOpening(object sender, EventArgs e)
    {
        freeRotateToolStripMenuItem.Checked = false;
        leftToolStripMenuItem1.Checked      = false;
        rightToolStripMenuItem1.Checked     = false;
        frontToolStripMenuItem1.Checked     = false;
        backToolStripMenuItem1.Checked      = false;
        topToolStripMenuItem1.Checked       = false;
        bottomToolStripMenuItem1.Checked    = false;

        switch (Renderer3DSettings.Default.ViewMode)
        {
            case ViewMode.FreeRotate:
            {
                freeRotateToolStripMenuItem.Checked = true;
                break;
            }

            case ViewMode.Left:
            {
                leftToolStripMenuItem1.Checked = true;
                break;
            }

            case ViewMode.Right:
            {
                rightToolStripMenuItem1.Checked = true;
                break;
            }

            case ViewMode.Front:
            {
                frontToolStripMenuItem1.Checked = true;
                break;
            }

            case ViewMode.Back:
            {
                backToolStripMenuItem1.Checked = true;
                break;
            }

            case ViewMode.Top:
            {
                topToolStripMenuItem1.Checked = true;
                break;
            }

            case ViewMode.Bottom:
            {
                bottomToolStripMenuItem1.Checked = true;
                break;
            }
        }
    }

    /// <summary>
    /// Updates the setting, refreshes the view-mode label through SetButtons, and refits the camera
    /// to the model.
    /// </summary>
    public void SetViewMode(ViewMode mode)
    {
        Renderer3DSettings.Default.ViewMode = mode;
        SetButtons();
        ResetPreview(true);
    }

    private void ChangeLod(int lod)
    {
        // Ignores LODs that the current list does not hold.
        if (cmbLod.Items.Contains(lod))
        {
            cmbLod.SelectedItem = lod;
            UpdateLod();
        }
    }


    private void freeRotateToolStripMenuItem_Click(object sender, EventArgs e)
    {
        SetViewMode(ViewMode.FreeRotate);
    }

    private void leftToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        SetViewMode(ViewMode.Left);
    }

    private void rightToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        SetViewMode(ViewMode.Right);
    }

    private void frontToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        SetViewMode(ViewMode.Front);
    }

    private void backToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        SetViewMode(ViewMode.Back);
    }

    private void topToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        SetViewMode(ViewMode.Top);
    }

    private void bottomToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        SetViewMode(ViewMode.Bottom);
    }


    private void CmdShowBoundingBoxClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.ShowBoundingBox = !Renderer3DSettings.Default.ShowBoundingBox;
        cmdShowBoundingBox.Checked = !cmdShowBoundingBox.Checked;
        RefreshPreview();
    }

    private void CmdResetViewClick(object sender, EventArgs e)
    {
        ResetPreview(true);
    }

    /// <summary>
    /// Wraps out-of-range times instead of clamping them. Example with length 100: 105 becomes 0
    /// and -3 becomes 100. Does not raise AnimationStateChanged.
    /// </summary>
    public void SetAnimationFrame(double time)
    {
        if (_currentObject != null)
        {
            _previewHandler.Time = time;
            if (_previewHandler.Time > _currentObject.GetAnimationLength())
            {
                _previewHandler.Time = 0;
            }

            if (_previewHandler.Time < 0)
            {
                _previewHandler.Time = _currentObject.GetAnimationLength();
            }

            txtAnimationFrame.Text = _previewHandler.Time.ToString("0.0");
            // Truncates to a whole frame. The slider handler then sees a matching value and
            // returns, so setting it here does not loop back.
            sldAnimation.Value     = (Int32)_previewHandler.Time;
            RefreshPreview();
            // Copied after the repaint so the select renderer picks against the same pose.
            _selectHandler.Time = _previewHandler.Time;
        }
        else
        {
            // Without an object only the display is reset; renderer time is left alone.
            txtAnimationFrame.Text = "0.0";
            sldAnimation.Value     = 0;
        }
    }

    /// <summary>
    /// Steps by delta with the same wrap rule. Example with length 100: 100 + 1 gives 0, and 0 - 1
    /// gives 100. Unlike SetAnimationFrame, it raises AnimationStateChanged on every step.
    /// </summary>
    private void ChangeAnimationFrame(double delta)
    {
        if (_currentObject != null)
        {
            _previewHandler.Time += delta;
            if (_previewHandler.Time > _currentObject.GetAnimationLength())
            {
                _previewHandler.Time = 0;
            }

            if (_previewHandler.Time < 0)
            {
                _previewHandler.Time = _currentObject.GetAnimationLength();
            }

            txtAnimationFrame.Text = _previewHandler.Time.ToString("0.0");
            sldAnimation.Value     = (Int32)_previewHandler.Time;
            RefreshPreview();
            _selectHandler.Time = _previewHandler.Time;
            RaiseAnimationStateChanged(_animationRunning, _previewHandler.Time);
            _selectHandler.Time = _previewHandler.Time;
        }
    }

    private void tmAnim_Tick(object sender, EventArgs e)
    {
        // The timer is enabled in the designer at 50 ms. A running animation advances one frame
        // per tick; otherwise the preview repaints only when the model has effects and the
        // particle button is checked, so particles keep moving.
        bool hasParticleEffect = _hasEffects && cmdShowParticleEffect.Checked;
        if (_animationRunning)
        {
            ChangeAnimationFrame(1d);
        }
        else if (hasParticleEffect)
        {
            RefreshPreview();
        }
    }

    private void CmdAnimationPlayClick(object sender, EventArgs e)
    {
        SetAnimationRunning(!_animationRunning);
    }

    /// <summary>
    /// Raises only on a real change, which stops incoming state events from bouncing back; swaps
    /// the button image between pause and play.
    /// </summary>
    private void SetAnimationRunning(bool running)
    {
        if (running != _animationRunning)
        {
            _animationRunning            = running;
            cmdAnimationPlay.Image       = _animationRunning ? Properties.Resources.media_playback_pause : Properties.Resources.media_playback_start;
            RaiseAnimationStateChanged(_animationRunning, _previewHandler.Time);
        }
    }

    /// <summary>
    /// Holding the button keeps tmAnimFw running, stepping one frame per 50 ms tick until MouseUp
    /// disables it. The backward pair works the same way with -1.
    /// </summary>
    private void CmdAnimationForwardMouseDown(object sender, MouseEventArgs e)
    {
        tmAnimFw.Enabled = true;
    }

    private void TxtAnimationFrameKeyPress(object sender, KeyPressEventArgs e)
    {
        // Enter applies the typed frame immediately instead of waiting for validation on focus
        // loss.
        if (e.KeyChar == '\r')
        {
            TxtAnimationFrameValidated(sender, e);
        }

        // Only digits, backspace (8) and '.' reach the box; Enter is also marked handled because
        // it is not in that set.
        e.Handled = !(char.IsDigit(e.KeyChar) || e.KeyChar == 8 || e.KeyChar == '.');
    }

    private void TxtAnimationFrameValidated(object sender, EventArgs e)
    {
        // Parses sender.ToString(); text that does not parse as a double leaves the animation time
        // unchanged.
        if (double.TryParse(sender.ToString(), out var frame))
        {
            SetAnimationFrame(frame);
        }
    }

    private void tmAnimFw_Tick(object sender, EventArgs e)
    {
        ChangeAnimationFrame(1d);
    }

    private void tmAnimBw_Tick(object sender, EventArgs e)
    {
        ChangeAnimationFrame(-1d);
    }

    private void CmdAnimationForwardMouseUp(object sender, MouseEventArgs e)
    {
        tmAnimFw.Enabled = false;
    }

    private void CmdAnimationBackwardMouseDown(object sender, MouseEventArgs e)
    {
        tmAnimBw.Enabled = true;
    }

    private void CmdAnimationBackwardMouseUp(object sender, MouseEventArgs e)
    {
        tmAnimBw.Enabled = false;
    }

    /// <summary>
    /// Sets the state for all view buttons;
    /// </summary>
    private void SetButtons()
    {
        // Display what
        lblViewMode.Text               = Renderer3DSettings.Default.ViewMode.ToString();
        // Check states are copied straight from the settings, and the view-mode label shows the
        // enum name.
        cmdShowNormals.Checked         = Renderer3DSettings.Default.ShowNormals;
        cmdShowAttachedObjects.Checked = Renderer3DSettings.Default.ShowAttachedObjects;
        cmdShowParticleEffect.Checked  = Renderer3DSettings.Default.ShowParticleEffects;
        cmdShowAttachedModel.Checked   = Renderer3DSettings.Default.ShowAttachedModels;
        cmdShowGrid.Checked            = Renderer3DSettings.Default.ShowGrid;
        cmdShowBoundingBox.Checked     = Renderer3DSettings.Default.ShowBoundingBox;
        cmdShowCrashBoxes.Checked      = Renderer3DSettings.Default.ShowCrashBoxes;
        cmdShowBones.Checked           = Renderer3DSettings.Default.ShowBones;
        cmdShowCFGPoints.Checked       = Renderer3DSettings.Default.ShowCFGPoints;
        cmdShowShadows.Checked         = Renderer3DSettings.Default.ShowShadows;
        cmdShowGround.Checked          = Renderer3DSettings.Default.ShowGround;
        cmdShowSpotLights.Checked      = Renderer3DSettings.Default.ShowSpotLights;

        cmdCameraLight.Checked = Renderer3DSettings.Default.LightInCamera;

        // Display how
        cmdWireframe.Checked         = false;
        cmdColoured.Checked          = false;
        cmdTextured.Checked          = false;
        cmdNightTexture.Checked      = false;
        cmdNormalInspect.Checked     = false;
        cmdInspectTexMap.Checked     = false;
        cmdInspectTexMap2.Checked    = false;
        cmdTextureDistortion.Checked = false;
        cmdBoneWeightInspect.Checked = false;

        // Render-mode buttons are cleared first, so at most one matches the mode, and none does
        // when the mode has no button.
        switch (Renderer3DSettings.Default.RenderMode)
        {
            case RenderMode.Wireframe:
            {
                cmdWireframe.Checked = true;
                break;
            }

            case RenderMode.Colored:
            {
                cmdColoured.Checked = true;
                break;
            }

            case RenderMode.Textured:
            {
                cmdTextured.Checked = true;
                break;
            }

            case RenderMode.Textured_Night:
            {
                cmdNightTexture.Checked = true;
                break;
            }

            case RenderMode.Normal_Inspect:
            {
                cmdNormalInspect.Checked = true;
                break;
            }

            case RenderMode.TexMap_Inspect:
            {
                // Texture-map inspection has two buttons chosen by RenderUV; any value other than
                // 0 or 1 leaves both unchecked.
                if (Renderer3DSettings.Default.RenderUV == 0)
                {
                    cmdInspectTexMap.Checked = true;
                }
                else if (Renderer3DSettings.Default.RenderUV == 1)
                {
                    cmdInspectTexMap2.Checked = true;
                }

                break;
            }

            case RenderMode.TexDistortion:
            {
                cmdTextureDistortion.Checked = true;
                break;
            }

            case RenderMode.BoneWeight_Inspect:
            {
                cmdBoneWeightInspect.Checked = true;
                break;
            }
        }

        // A forced simple shader disables the complex-shader button and shows it unchecked,
        // whatever ComplexShader holds.
        if (Renderer3DSettings.Default.ForceSimpleShader)
        {
            cmdComplexShader.Enabled = false;
            cmdComplexShader.Checked = false;
        }
        else
        {
            cmdComplexShader.Enabled = true;
            cmdComplexShader.Checked = Renderer3DSettings.Default.ComplexShader;
        }
    }

    private void CmdShowParticleEffectClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.ShowParticleEffects = !Renderer3DSettings.Default.ShowParticleEffects;
        cmdShowParticleEffect.Checked = !cmdShowParticleEffect.Checked;
        RefreshPreview();
    }

    private void CmdShowAttachedModelClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.ShowAttachedModels = !Renderer3DSettings.Default.ShowAttachedModels;
        cmdShowAttachedModel.Checked = !cmdShowAttachedModel.Checked;
        RefreshPreview();
    }

    private void SldAnimationValueChanged(object sender, EventArgs e)
    {
        // A slider value that already matches the current time was set from code, not by the user.
        if (_currentObject != null && (Int32)_previewHandler.Time == sldAnimation.Value)
        {
            return;
        }

        // Reached when the user moves the slider, or when no object is loaded. The slider's
        // integer value becomes the time and is raised.
        SetAnimationFrame(sldAnimation.Value);
        RaiseAnimationStateChanged(_animationRunning, sldAnimation.Value);
    }

    private void CmdShowShadowsClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.ShowShadows = !Renderer3DSettings.Default.ShowShadows;
        cmdShowShadows.Checked                 = !cmdShowShadows.Checked;
        RefreshPreview();
    }

    public void UpdateRenderMode(RenderMode newMode, bool forceUpdate = false)
    {
        // Skips the work when the mode is unchanged unless forced. The UV inspect buttons force it
        // because switching UV keeps the same mode but must still update the buttons and the
        // image.
        if (Renderer3DSettings.Default.RenderMode != newMode || forceUpdate)
        {
            Renderer3DSettings.Default.RenderMode = newMode;
            SetButtons();
            // Lets the preview renderer re-check its shader choice for the new mode before the
            // repaint.
            _previewHandler.CheckSimpleShader();
            RefreshPreview();
        }
    }

    private void CmdWireframeClick(object sender, EventArgs e)
    {
        UpdateRenderMode(RenderMode.Wireframe);
    }

    private void CmdVisibilityConditionsClick(object sender, EventArgs e)
    {
        // Opens a non-modal window on the current model, which may be null.
        new VisibilityConditionState(_currentObject,_rendererState).Show();
    }

    private void CmdColouredClick(object sender, EventArgs e)
    {
        UpdateRenderMode(RenderMode.Colored);
    }

    private void CmdTexturedClick(object sender, EventArgs e)
    {
        UpdateRenderMode(RenderMode.Textured);
    }

    private void CmdNightTexture_Click(object sender, EventArgs e)
    {
        UpdateRenderMode(RenderMode.Textured_Night);
    }

    private void CmdNormalInspectClick(object sender, EventArgs e)
    {
        UpdateRenderMode(RenderMode.Normal_Inspect);
    }

    /// <summary>
    /// RenderUV is set before the mode so SetButtons checks the right UV button.
    /// </summary>
    private void CmdInspectTexMapClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.RenderUV = 0;
        UpdateRenderMode(RenderMode.TexMap_Inspect, true);
    }

    private void CmdInspectTexMap2Click(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.RenderUV = 1;
        UpdateRenderMode(RenderMode.TexMap_Inspect, true);
    }

    private void defaultViewToolStripMenuItem_Click(object sender, EventArgs e)
    {
        ResetPreview(false);
    }

    /// <summary>
    /// Also triggered by the 'f' key; flips the setting and the button without repainting.
    /// </summary>
    private void CmdPreciseControlClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.PreciseControl = !Renderer3DSettings.Default.PreciseControl;
        cmdPreciseControl.Checked = !cmdPreciseControl.Checked;
    }

    /// <summary>
    /// The light strip is shown exactly while this button is checked.
    /// </summary>
    private void CmdAdjustLightDirectionClick(object sender, EventArgs e)
    {
        cmdAdjustLightDirection.Checked = !cmdAdjustLightDirection.Checked;
        toolstripLightDirection.Visible = cmdAdjustLightDirection.Checked;
    }

    /// <summary>
    /// The slider value goes straight into the settings; the preview reads it on repaint.
    /// </summary>
    private void sldLightAzimuth_ValueChanged(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.LightAzimuth = sldLightAzimuth.Value;
        RefreshPreview();
    }

    private void sldLightElevation_ValueChanged(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.LightElevation = sldLightElevation.Value;
        RefreshPreview();
    }

    private void CmdShowGroundClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.ShowGround = !Renderer3DSettings.Default.ShowGround;
        cmdShowGround.Checked                 = !cmdShowGround.Checked;
        RefreshPreview();
    }

    private void CmdReloadTexturesClick(object sender, EventArgs e)
    {
        // The model is reapplied with the reload level before the reload is forced, so both steps
        // act on the current model.
        _previewHandler.SetObjectModel(_currentObject, ObjectChangeLevel.MaterialChangedTextureReload, true);
        _previewHandler.ForceTextureReload();
        RefreshPreview();
    }

    /// <summary>
    /// Generates an image at the requested size and to the requested format at the specified path.
    /// </summary>
    /// <param name="obj">Model to generate an image of</param>
    /// <param name="width">Width of the image</param>
    /// <param name="height">Height of the image</param>
    /// <param name="filepath">Absolute path to the file (No extension!)</param>
    /// <param name="format">Texture format</param>
    /// <param name="rotateStep">If 0 > , do a 360 degree rotation and produce an image each rotateStep angle</param>
    public void OnGenerateImage(object obj, int width, int height, string filepath, TextureFormatWrite format, double rotateStep)
    {
        //Accession thread is not the UI-Thread
        if (InvokeRequired)
        {
            // Invoke blocks the calling thread until the UI thread has run the whole generation,
            // re-entering this method with the same arguments.
            Invoke(new Action<object, int, int, string, TextureFormatWrite, double>(OnGenerateImage),
                   new[] { obj, width, height, filepath, format, rotateStep });
        }
        else
        {
            // The image renderer takes its aspect ratio from the requested size, independent of
            // the control size.
            _imageHandler.UpdateAspectRatio(width, height);

            // Create new object for smooth frames (no screen refresh)
            _imageHandler.SetObjectModel((ObjectModel)obj, ObjectChangeLevel.NewObject, true);

            // One writer serves every file produced by this call.
            var textureWriter = new AllTextureWriter();

            if (rotateStep > 0)
            {
                // The image count is 360 divided by the step, rounded. Example: a step of 45 gives
                // 8 files suffixed _00 to _07, and a step of 7 gives 51. A step of zero or less
                // takes the single-image branch.
                var count = Convert.ToInt32(360d / rotateStep);

                for (var i = 0; i < count; i++)
                {
                    // Each frame is painted before rotating, so image 0 shows the unrotated model.
                    ITextureImage image = _imageHandler.PaintToTextureImage(width, height);
                    // The extension is the format enum's name; indices of 100 or more print with
                    // three digits.
                    var storePath = $"{filepath}_{i:00}.{format}";
                    textureWriter.Write(image, storePath, format, TextureOrigin.Bottom);
                    _imageHandler.RotateObject(Convert.ToSingle(rotateStep));
                }
            }
            else
            {
                ITextureImage image = _imageHandler.PaintToTextureImage(width, height);
                var storePath = $"{filepath}.{format}";
                textureWriter.Write(image, storePath, format, TextureOrigin.Bottom);
            }
        
            // Clears the image renderer's model once all files are written.
            _imageHandler.SetObjectModel(null, ObjectChangeLevel.Clear, true);
        }
    }

    private void previewControl_ClientSizeChanged(object sender, EventArgs e)
    {
        RefreshPreview();
    }

    private void CmbLodSelectedIndexChanged(object sender, EventArgs e)
    {
        if (cmbLod.SelectedItem != null)
        {
            // Only raises the event; the model's ActiveLod is set by UpdateLod when ChangeLod is
            // reached.
            RaiseDisplayLodChanged((Int32)cmbLod.SelectedItem);
        }
    }

    private void CmbLiverySelectedIndexChanged(object sender, EventArgs e)
    {
        // Skips the reload when the index is unchanged or the selection was cleared.
        if (cmbLivery.SelectedIndex > -1 && _currentObject.ActiveLiveryIndex != cmbLivery.SelectedIndex)
        {
            _currentObject.ActiveLiveryIndex = cmbLivery.SelectedIndex;
            // A livery switch reapplies the model at a texture-reload level.
            _previewHandler.SetObjectModel(_currentObject, ObjectChangeLevel.MaterialChangedTextureReload, true);
            RefreshPreview();
        }
    }

    private void CmdComplexShaderClick(object sender, EventArgs e)
    {
        // SetButtons decides the check state, so while a simple shader is forced the setting still
        // flips but the button stays unchecked.
        Renderer3DSettings.Default.ComplexShader = !Renderer3DSettings.Default.ComplexShader;
        SetButtons();
        RefreshPreview();
    }

    private void CmdShowBonesClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.ShowBones = !Renderer3DSettings.Default.ShowBones;
        cmdShowBones.Checked = !cmdShowBones.Checked;
        RefreshPreview();
    }

    private void CmdBoneWeightRenderModeClick(object sender, EventArgs e)
    {
        UpdateRenderMode(RenderMode.BoneWeight_Inspect);
    }

    private void CmdShowCfgPointsClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.ShowCFGPoints = !Renderer3DSettings.Default.ShowCFGPoints;
        cmdShowCFGPoints.Checked = !cmdShowCFGPoints.Checked;
        RefreshPreview();
    }

    private void CmdShowSpotLightsClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.ShowSpotLights = !Renderer3DSettings.Default.ShowSpotLights;
        cmdShowSpotLights.Checked = !cmdShowSpotLights.Checked;
        RefreshPreview();
    }

    private void CmdCameraLightClick(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.LightInCamera = !Renderer3DSettings.Default.LightInCamera;
        cmdCameraLight.Checked = !cmdCameraLight.Checked;
        RefreshPreview();
    }

    private void CmbTextureLayoutSelectedIndexChanged(object sender, EventArgs e)
    {
        // Ignores changes made while no model is loaded, including the default selection set in
        // the constructor.
        if (_currentObject == null || cmbTextureLayout.SelectedItem == null)
        {
            return;
        }

        _currentObject.TextureLayoutStyle = (TextureLayoutStyle)cmbTextureLayout.SelectedItem;
        RefreshPreview();
    }

    private void CmdTextureDistortionClick(object sender, EventArgs e)
    {
        UpdateRenderMode(RenderMode.TexDistortion);
    }

    /// <summary>
    /// The decimal is converted to double for the settings.
    /// </summary>
    private void NumDiffuseLightStrengthValueChanged(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.DiffuseLightStrength = Convert.ToDouble(numDiffuseLightStrength.Value);
        RefreshPreview();
    }

    private void NumAmbientLightStrengthValueChanged(object sender, EventArgs e)
    {
        Renderer3DSettings.Default.AmbientLightStrength = Convert.ToDouble(numAmbientLightStrength.Value);
        RefreshPreview();
    }

    private void CmdPreviewOptionsClick(object sender, EventArgs e)
    {
        new PreviewOptions().Show();
    }

    private void CmdExternalRepresentationOnClick(object sender, EventArgs e)
    {
        ActivateRepresentation(NodeRepresentation.External);
    }

    private void CmdInternalRepresentationOnClick(object sender, EventArgs e)
    {
        ActivateRepresentation(NodeRepresentation.Internal);
    }

    private void CmdShadowRepresentationOnClick(object sender, EventArgs e)
    {
        ActivateRepresentation(NodeRepresentation.Shadow);
    }

    /// <summary>
    /// Sets both renderers and checks at most one mode button; does not repaint.
    /// </summary>
    private void SetInteractionMode(InteractionMode interactionMode)
    {
        _selectHandler.InteractionMode  = interactionMode;
        _previewHandler.InteractionMode = interactionMode;
        cmdNavigateMode.Checked         = interactionMode == InteractionMode.Navigate;
        cmdSelectMode.Checked           = interactionMode == InteractionMode.Select;
        cmdUpdateMode.Checked           = interactionMode == InteractionMode.Update;
        cmdAddLightMode.Checked         = interactionMode == InteractionMode.AddLight;
        cmdAddEffectMode.Checked        = interactionMode == InteractionMode.AddEffect;
    }

    private void SetInteractionSubMode(InteractionSubMode interactionSubMode)
    {
        // Repaints only when either renderer's sub-mode actually changes, so repeated key presses
        // while a key is held cost nothing.
        if (_previewHandler.InteractionSubMode != interactionSubMode ||
            _selectHandler.InteractionSubMode != interactionSubMode)
        {
            _selectHandler.InteractionSubMode  = interactionSubMode;
            _previewHandler.InteractionSubMode = interactionSubMode;
            RefreshPreview();
        }
    }

    /// <summary>
    /// Opens the drop-down on a click of the split button.
    /// </summary>
    private void CmdViewModeOnClick(object sender, EventArgs e)
    {
        cmdViewMode.ShowDropDown();
    }

    private void CmdResetViewOnClick(object sender, EventArgs e)
    {
        cmdResetView.ShowDropDown();
    }

    private void CmdNavigateModeClick(object sender, EventArgs e)
    {
        SetInteractionMode(InteractionMode.Navigate);
    }

    private void cmdSelectMode_Click(object sender, EventArgs e)
    {
        SetInteractionMode(InteractionMode.Select);
    }

    private void cmdUpdateMode_Click(object sender, EventArgs e)
    {
        SetInteractionMode(InteractionMode.Update);
    }

    private void cmdAddLightMode_Click(object sender, EventArgs e)
    {
        SetInteractionMode(InteractionMode.AddLight);
    }

    private void cmdAddEffectMode_Click(object sender, EventArgs e)
    {
        SetInteractionMode(InteractionMode.AddEffect);
    }
}
