using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace EvviRex.ObjectRenderer
{
    /// <summary>
    /// Wrapper class around the settings of the 3D renderer.
    /// Is used to display them in a PropertyGrid.
    /// </summary>
    public class Renderer3DSettingsWrapper
    {

        /// <summary>
        /// Instance method, but it acts on the shared Renderer3DSettings.Default, so every wrapper
        /// instance and every other reader of the default settings sees the reset values. A
        /// PropertyGrid showing this wrapper keeps its displayed values until it is refreshed.
        /// </summary>
        public void Reset() {
            // Whether the reset values are also written to storage depends on Renderer3DSettings.
            // Call Save afterwards if the defaults must survive a restart.
            Renderer3DSettings.Default.Reset();
        }
        /// <summary>
        /// Static because it touches only Renderer3DSettings.Default and no wrapper state. Edits
        /// made through the setters below change the in-memory settings at once but are only
        /// persisted when this runs.
        /// </summary>
        public static void Save() {
            Renderer3DSettings.Default.Save();
        }


        #region Rotation
        /// <summary>
        /// Gets or sets the default x axis rotation.
        /// </summary>
        /// <value>
        /// The default x rotation.
        /// </value>
        [Description("The default rotation along the X axis when resetting the view")]
        [Category("Rotation")]
        [Browsable(true)]
        public double DefaultRotationX
        {
            // Every property is a pass-through to Renderer3DSettings.Default with no cached copy,
            // so values set elsewhere show up here on the next read. The setters do no range
            // checks, so zero, negative or huge values from the grid are stored as typed.
            get { return Renderer3DSettings.Default.DefaultRotationX; }
            // The new rotation is stored but not applied to an already shown view; the description
            // says it is used when the view is reset.
            set { Renderer3DSettings.Default.DefaultRotationX = value; }
        }
        /// <summary>
        /// Gets or sets the default y axis rotation.
        /// </summary>
        /// <value>
        /// The default y rotation.
        /// </value>
        [Description("The default rotation along the Y axis when resetting the view")]
        [Category("Rotation")]
        [Browsable(true)]
        public double DefaultRotationY
        {
            get { return Renderer3DSettings.Default.DefaultRotationY; }
            set { Renderer3DSettings.Default.DefaultRotationY = value; }
        }
        #endregion

        #region Navigation
        /// <summary>
        /// Gets or sets the zoom scale.
        /// </summary>
        /// <value>
        /// The zoom scale.
        /// </value>
        [Description("Scale used for zooming step")]
        [Category("Navigation")]
        [Browsable(true)]
        public float ZoomScale
        {
            // Float here while the rotation and grid values are double. The type must match the
            // stored setting, or the assignment will not compile.
            get { return Renderer3DSettings.Default.ZoomScale; }
            // Nothing stops a zero or negative step. Any clamping has to happen where the zoom
            // step is used.
            set { Renderer3DSettings.Default.ZoomScale = value; }
        }
        /// <summary>
        /// Gets or sets the pan scale.
        /// </summary>
        /// <value>
        /// The pan scale.
        /// </value>
        [Description("Scale used for panning step")]
        [Category("Navigation")]
        [Browsable(true)]
        public float PanScale
        {
            get { return Renderer3DSettings.Default.PanScale; }
            // Same rule as ZoomScale: stored as entered, with no lower bound.
            set { Renderer3DSettings.Default.PanScale = value; }
        }
        #endregion

        #region Grid
        /// <summary>
        /// Gets or sets the grid step.
        /// </summary>
        /// <value>
        /// The grid step.
        /// </value>
        [Description("Distance between each line of the grid")]
        [Category("Grid")]
        [Browsable(true)]
        public double GridStep
        {
            // Stored unchecked. A step of zero or less is accepted here, so any code that divides
            // GridSize by GridStep to count lines must guard against it. For example, a size of 10
            // and a step of 0.5 gives 20 intervals.
            get { return Renderer3DSettings.Default.GridStep; }
            set { Renderer3DSettings.Default.GridStep = value; }
        }
        /// <summary>
        /// Gets or sets the grid size.
        /// </summary>
        /// <value>
        /// The grid size.
        /// </value>
        [Description("Total size of the grid in meters")]
        [Category("Grid")]
        [Browsable(true)]
        public double GridSize
        {
            // The description gives the unit as meters. A size smaller than GridStep is not
            // rejected here.
            get { return Renderer3DSettings.Default.GridSize; }
            set { Renderer3DSettings.Default.GridSize = value; }
        }
        #endregion

        #region Colors
        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        /// <value>
        /// The color of the background.
        /// </value>
        [Description("Color used for background of preview during day")]
        [Category("Colors")]
        [Browsable(true)]
        public Color BackgroundColor
        {
            // The property name drops the "Day" suffix, but it maps to BackgroundColorDay.
            // Renaming either side changes what the grid shows or which stored value is written,
            // so keep this mapping when editing.
            get { return Renderer3DSettings.Default.BackgroundColorDay; }
            set { Renderer3DSettings.Default.BackgroundColorDay = value; }
        }
        /// <summary>
        /// Gets or sets the color of the ground.
        /// </summary>
        /// <value>
        /// The color of the ground.
        /// </value>
        [Description("Color used for ground of preview")]
        [Category("Colors")]
        [Browsable(true)]
        public Color GroundColor
        {
            // The ground colour has no day/night pair, unlike the background.
            get { return Renderer3DSettings.Default.GroundColor; }
            set { Renderer3DSettings.Default.GroundColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of the background during night.
        /// </summary>
        /// <value>
        /// The color of the background.
        /// </value>
        [Description("Color used for background of preview during night")]
        [Category("Colors")]
        [Browsable(true)]
        public Color BackgroundColorNight
        {
            // This is the night counterpart of BackgroundColor. Both are independent stored values
            // and setting one never changes the other.
            get { return Renderer3DSettings.Default.BackgroundColorNight; }
            set { Renderer3DSettings.Default.BackgroundColorNight = value; }
        }
        /// <summary>
        /// Gets or sets the color of the grid.
        /// </summary>
        /// <value>
        /// The color of the grid.
        /// </value>
        [Description("Color used for grid")]
        [Category("Colors")]
        [Browsable(true)]
        public Color GridColor
        {
            get { return Renderer3DSettings.Default.GridColor; }
            set { Renderer3DSettings.Default.GridColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of the origin lines in the grid.
        /// </summary>
        /// <value>
        /// The color of the grid origins.
        /// </value>
        [Description("Color used for the origin lines of the grid")]
        [Category("Colors")]
        [Browsable(true)]
        public Color GridOriginColor
        {
            get { return Renderer3DSettings.Default.GridOriginColor; }
            set { Renderer3DSettings.Default.GridOriginColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of the normals.
        /// </summary>
        /// <value>
        /// The color of the normals.
        /// </value>
        [Description("Color used to display the normals")]
        [Category("Colors")]
        [Browsable(true)]
        public Color NormalColor
        {
            // Colour properties store System.Drawing.Color as given, including its alpha channel.
            // Nothing here enforces full opacity.
            get { return Renderer3DSettings.Default.NormalColor; }
            set { Renderer3DSettings.Default.NormalColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of the attach points.
        /// </summary>
        /// <value>
        /// The color of the attach points.
        /// </value>
        [Description("Color used to display attachpoints")]
        [Category("Colors")]
        [Browsable(true)]
        public Color AttachPointColor
        {
            get { return Renderer3DSettings.Default.AttachPointColor; }
            set { Renderer3DSettings.Default.AttachPointColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of the selected attach points.
        /// </summary>
        /// <value>
        /// The color of the selected attach points.
        /// </value>
        [Description("Color used to display selected attachpoints")]
        [Category("Colors")]
        [Browsable(true)]
        public Color SelectedAttachPointColor
        {
            // This is kept separate from AttachPointColor so a selected attach point can be told
            // apart. Nothing forces the two colours to differ.
            get { return Renderer3DSettings.Default.SelectedAttachPointColor; }
            set { Renderer3DSettings.Default.SelectedAttachPointColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of the crashboxes.
        /// </summary>
        /// <value>
        /// The color of the crash boxes.
        /// </value>
        [Description("Color used to display crashboxes")]
        [Category("Colors")]
        [Browsable(true)]
        public Color CrashBoxColor
        {
            get { return Renderer3DSettings.Default.CrashBoxColor; }
            set { Renderer3DSettings.Default.CrashBoxColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of the shadows.
        /// </summary>
        /// <value>
        /// The color of the shadows.
        /// </value>
        [Description("Color used to display shadows")]
        [Category("Colors")]
        [Browsable(true)]
        public Color ShadowColor
        {
            get { return Renderer3DSettings.Default.ShadowColor; }
            set { Renderer3DSettings.Default.ShadowColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of the bones.
        /// </summary>
        /// <value>
        /// The color of the bones.
        /// </value>
        [Description("Color used to display bones")]
        [Category("Colors")]
        [Browsable(true)]
        public Color BoneColor
        {
            get { return Renderer3DSettings.Default.BoneColor; }
            set { Renderer3DSettings.Default.BoneColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of CFG exits.
        /// </summary>
        /// <value>
        /// The color of CFG exits.
        /// </value>
        [Description("Color used to display CFG exits")]
        [Category("Colors")]
        [Browsable(true)]
        public Color CFGExitColor
        {
            // The CFG colours that follow each map one-to-one to a setting of the same name.
            // Adding a new CFG element type needs both a new setting and a new pass-through here
            // to appear in the grid.
            get { return Renderer3DSettings.Default.CFGExitColor; }
            set { Renderer3DSettings.Default.CFGExitColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of the contact points.
        /// </summary>
        /// <value>
        /// The color of the contact points.
        /// </value>
        [Description("Color used to display CFG contact points")]
        [Category("Colors")]
        [Browsable(true)]
        public Color CFGContactPointColor
        {
            get { return Renderer3DSettings.Default.CFGContactPointColor; }
            set { Renderer3DSettings.Default.CFGContactPointColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of engines.
        /// </summary>
        /// <value>
        /// The color of engines.
        /// </value>
        [Description("Color used to display CFG engines")]
        [Category("Colors")]
        [Browsable(true)]
        public Color CFGEngineColor
        {
            get { return Renderer3DSettings.Default.CFGEngineColor; }
            set { Renderer3DSettings.Default.CFGEngineColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of CFG fule tanks.
        /// </summary>
        /// <value>
        /// The color of CFG fule tanks.
        /// </value>
        [Description("Color used to display CFG fuel tanks")]
        [Category("Colors")]
        [Browsable(true)]
        public Color CFGFuelTankColor
        {
            get { return Renderer3DSettings.Default.CFGFuelTankColor; }
            set { Renderer3DSettings.Default.CFGFuelTankColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of CFG lights.
        /// </summary>
        /// <value>
        /// The color of CFG lights.
        /// </value>
        [Description("Color used to display CFG lights")]
        [Category("Colors")]
        [Browsable(true)]
        public Color CFGLightColor
        {
            get { return Renderer3DSettings.Default.CFGLightColor; }
            set { Renderer3DSettings.Default.CFGLightColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of CFG rotors.
        /// </summary>
        /// <value>
        /// The color of CFG rotors.
        /// </value>
        [Description("Color used to display CFG rotors")]
        [Category("Colors")]
        [Browsable(true)]
        public Color CFGRotorColor
        {
            get { return Renderer3DSettings.Default.CFGRotorColor; }
            set { Renderer3DSettings.Default.CFGRotorColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of CFG smoke systems.
        /// </summary>
        /// <value>
        /// The color of CFG smoke systems.
        /// </value>
        [Description("Color used to display CFG smoke systems")]
        [Category("Colors")]
        [Browsable(true)]
        public Color CFGSmokeSystemColor
        {
            get { return Renderer3DSettings.Default.CFGSmokeSystemColor; }
            set { Renderer3DSettings.Default.CFGSmokeSystemColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of the CFG station loads.
        /// </summary>
        /// <value>
        /// The color of the CFG station loads.
        /// </value>
        [Description("Color used to display CFG station loads")]
        [Category("Colors")]
        [Browsable(true)]
        public Color CFGStationLoadColor
        {
            get { return Renderer3DSettings.Default.CFGStationLoadColor; }
            set { Renderer3DSettings.Default.CFGStationLoadColor = value; }
        }
        /// <summary>
        /// Gets or sets the color of the CFG camera definitions.
        /// </summary>
        /// <value>
        /// The color of the CFG camera definitions.
        /// </value>
        [Description("Color used to display CFG camera definitions")]
        [Category("Colors")]
        [Browsable(true)]
        public Color CFGCameraDefinitionColor
        {
            get { return Renderer3DSettings.Default.CFGCameraDefinitionColor; }
            set { Renderer3DSettings.Default.CFGCameraDefinitionColor = value; }
        }
        #endregion

        #region Particles
        /// <summary>
        /// Gets or sets a boolean that indicates if the sounds of special effects should be played.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the sounds should be played; otherwise, <c>false</c>.
        /// </value>
        [Description("Play the sounds of attached special effects")]
        [Category("Particles")]
        [Browsable(true)]
        public bool PlaySounds
        {
            // Listed under "Particles" in the grid although it concerns sounds of special effects.
            // The Category attribute alone decides the grouping.
            get { return Renderer3DSettings.Default.PlaySounds; }
            set { Renderer3DSettings.Default.PlaySounds = value; }
        }
        #endregion

        #region Settings
        /// <summary>
        /// Gets or sets the view mode.
        /// </summary>
        /// <value>
        /// The view mode.
        /// </value>
        [Browsable(false)]
        public ViewMode ViewMode
        {
            // Properties marked Browsable(false) from here on are hidden from the PropertyGrid but
            // remain readable and writable from code. They are typically driven by toolbar or menu
            // toggles instead of the grid.
            get { return Renderer3DSettings.Default.ViewMode; }
            set { Renderer3DSettings.Default.ViewMode = value; }
        }
        /// <summary>
        /// Gets or sets the render mode.
        /// </summary>
        /// <value>
        /// The render mode.
        /// </value>
        [Browsable(false)]
        public RenderMode RenderMode
        {
            get { return Renderer3DSettings.Default.RenderMode; }
            set { Renderer3DSettings.Default.RenderMode = value; }
        }
        /// <summary>
        /// Gets or sets the complex shader setting.
        /// </summary>
        /// <value>
        /// The complex shader setting.
        /// </value>
        [Browsable(false)]
        public bool ComplexShader
        {
            // ComplexShader is hidden from the grid while ForceSimpleShader is shown. The two are
            // separate stored values and neither setter updates the other.
            get { return Renderer3DSettings.Default.ComplexShader; }
            set { Renderer3DSettings.Default.ComplexShader = value; }
        }
        /// <summary>
        /// Gets or sets a boolean that indicates if the attached objects should be displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the attached should be displayed; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool ShowAttachedObjects
        {
            get { return Renderer3DSettings.Default.ShowAttachedObjects; }
            set { Renderer3DSettings.Default.ShowAttachedObjects = value; }
        }
        /// <summary>
        /// Gets or sets a boolean that indicates if the spot lights should be displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the spot light should be displayed; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool ShowSpotLights
        {
            get { return Renderer3DSettings.Default.ShowSpotLights; }
            set { Renderer3DSettings.Default.ShowSpotLights = value; }
        }
        /// <summary>
        /// Gets or sets a boolean that indicates if the grid should be displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the grid should be displayed; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool ShowGrid
        {
            get { return Renderer3DSettings.Default.ShowGrid; }
            set { Renderer3DSettings.Default.ShowGrid = value; }
        }
        /// <summary>
        /// Gets or sets a boolean that indicates if the normals should be displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the normals should be displayed; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool ShowNormals
        {
            get { return Renderer3DSettings.Default.ShowNormals; }
            set { Renderer3DSettings.Default.ShowNormals = value; }
        }
        /// <summary>
        /// Gets or sets a boolean that indicates if the bounding boxes should be displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the bounding boxes should be displayed; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool ShowBoundingBox
        {
            get { return Renderer3DSettings.Default.ShowBoundingBox; }
            set { Renderer3DSettings.Default.ShowBoundingBox = value; }
        }
        /// <summary>
        /// Gets or sets a boolean that indicates if the crash boxes should be displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the crash boxes should be displayed; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool ShowCrashBoxes
        {
            get { return Renderer3DSettings.Default.ShowCrashBoxes; }
            set { Renderer3DSettings.Default.ShowCrashBoxes = value; }
        }
        /// <summary>
        /// Gets or sets a boolean that indicates if the bones should be displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the bones should be displayed; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool ShowBones
        {
            get { return Renderer3DSettings.Default.ShowBones; }
            set { Renderer3DSettings.Default.ShowBones = value; }
        }
        /// <summary>
        /// Gets or sets a boolean that indicates if the CFG points should be displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the CFG points should be displayed; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool ShowCFGPoints
        {
            get { return Renderer3DSettings.Default.ShowCFGPoints; }
            set { Renderer3DSettings.Default.ShowCFGPoints = value; }
        }
        /// <summary>
        /// Gets or sets a boolean that indicates if the shadows should be displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the shadows should be displayed; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool ShowShadows
        {
            get { return Renderer3DSettings.Default.ShowShadows; }
            set { Renderer3DSettings.Default.ShowShadows = value; }
        }
        /// <summary>
        /// Gets or sets a boolean that indicates if the ground should be displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the ground should be displayed; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool ShowGround
        {
            get { return Renderer3DSettings.Default.ShowGround; }
            set { Renderer3DSettings.Default.ShowGround = value; }
        }
        /// <summary>
        /// Gets or sets the ground offset.
        /// </summary>
        /// <value>
        /// The ground offset.
        /// </value>
        [Browsable(false)]
        public double GroundOffset
        {
            // Stored as entered with no range check. Sign and unit are whatever the renderer that
            // reads it assumes.
            get { return Renderer3DSettings.Default.GroundOffset; }
            set { Renderer3DSettings.Default.GroundOffset = value; }
        }
        /// <summary>
        /// Gets or sets the rotation axis used for the ground.
        /// </summary>
        /// <value>
        /// The ground up direction.
        /// </value>
        [Browsable(false)]
        public Axis GroundUp
        {
            // The Axis value is stored unchecked, so a cast integer outside the defined enum
            // members would also be stored.
            get { return Renderer3DSettings.Default.GroundUp; }
            set { Renderer3DSettings.Default.GroundUp = value; }
        }
        /// <summary>
        /// Gets or sets a boolean that indicates if the particle effects should be displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the particle effects should be displayed; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool ShowParticleEffects
        {
            // This is a hidden toggle in the same region as the visible particle options. Turning
            // it off does not change FadeParticles or PlaySounds.
            get { return Renderer3DSettings.Default.ShowParticleEffects; }
            set { Renderer3DSettings.Default.ShowParticleEffects = value; }
        }
        /// <summary>
        /// Determines if the particles should be faded in and out.
        /// </summary>
        [Description("Fade particles in and out")]
        [Category("Particles")]
        [Browsable(true)]
        public bool FadeParticles
        {
            // Browsable(true) puts this in the grid's "Particles" category, next to PlaySounds,
            // even though it sits in the Settings region of the source.
            get { return Renderer3DSettings.Default.FadeParticles; }
            set { Renderer3DSettings.Default.FadeParticles  = value; }
        }
        /// <summary>
        /// Defines if the simple shaders shoudl be used.
        /// </summary>
        [Description("Force the usage of simple shaders")]
        [Category("Shaders")]
        [Browsable(true)]
        public bool ForceSimpleShader
        {
            // This is shown in the grid, unlike ComplexShader. How the two interact is decided by
            // the renderer, not by this wrapper.
            get { return Renderer3DSettings.Default.ForceSimpleShader; }
            set { Renderer3DSettings.Default.ForceSimpleShader = value; }
        }

        /// <summary>
        /// Gets or sets a boolean that indicates if the preview should be shown and any model loaded.
        /// </summary>
        /// <value>
        /// <c>true</c> if the preview is enabled; otherwise, <c>false</c>.
        /// </value>
        [Description("Determines if the preview is enabled. When not enabled no object will be shown. This reduces memory usage and might be useful if you run out of memory.")]
        [Category("General")]
        [Browsable(true)]
        public bool PreviewEnabled
        {
            // Per its description, turning this off means no object is shown, to save memory. The
            // wrapper only stores the flag; unloading and reloading models is left to whoever
            // reads it.
            get { return Renderer3DSettings.Default.PreviewEnabled; }
            set { Renderer3DSettings.Default.PreviewEnabled = value; }
        }

        /// <summary>
        /// Gets or sets a boolean that indicates if shader warnings should be shown.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the warnings should be shown; otherwise, <c>false</c>.
        /// </value>
        [Description("Show warnings from the shader compiler in the event log.")]
        [Category("Shaders")]
        [Browsable(true)]
        public bool ShowShaderWarnings
        {
            // This only affects whether shader compiler warnings are written to the event log. It
            // has no effect on how shaders compile.
            get { return Renderer3DSettings.Default.ShowShaderWarnings; }
            set { Renderer3DSettings.Default.ShowShaderWarnings = value; }
        }
        /// <summary>
        /// Gets or sets the line width in wireframe view.
        /// </summary>
        /// <value>
        /// The line width used to render lines.
        /// </value>
        [Description("The line wdith used to render parts in wireframe view.")]
        [Category("Wireframe")]
        [Browsable(true)]
        public Single WireframeLineWidth
        {
            // Single is the same type as float. The width is stored unchecked, so zero or negative
            // widths reach the renderer as entered.
            get { return Renderer3DSettings.Default.WireframeLineWidth; }
            set { Renderer3DSettings.Default.WireframeLineWidth = value; }
        }
        /// <summary>
        /// Gets or sets the line width for higlighted lines in wireframe view.
        /// </summary>
        /// <value>
        /// The line width used to render highlighted lines.
        /// </value>
        [Description("The line wdith used to render highlighted parts in wireframe view.")]
        [Category("Wireframe")]
        [Browsable(true)]
        public Single WireframeLineWidthHighlight
        {
            // This is independent of WireframeLineWidth. Nothing ensures the highlight width is
            // the larger one.
            get { return Renderer3DSettings.Default.WireframeLineWidthHighlight; }
            set { Renderer3DSettings.Default.WireframeLineWidthHighlight = value; }
        }
        /// <summary>
        /// The step in degrees used for the spot light beam.
        /// </summary>
        [Description("The step in degrees between the different lines of the spot light beam.")]
        [Category("Spot light")]
        [Browsable(true)]
        public Double SpotLightStep
        {
            // The value is in degrees between beam lines. A smaller step draws more lines: for
            // example, 10 gives 36 lines around a full 360 degrees, while 5 gives 72. Zero or
            // negative is not rejected here.
            get { return Renderer3DSettings.Default.SpotLightStep; }
            set { Renderer3DSettings.Default.SpotLightStep = value; }
        }
        /// <summary>
        /// Determines if only the selected spot light beam should be drawn.
        /// </summary>
        [Description("True if only the selected spot light beam should be drawn, false to show all of them.")]
        [Category("Spot light")]
        [Browsable(true)]
        public Boolean OnlyShowSelectedSpotLight
        {
            // When true, only the selected spot light's beam is drawn. This is independent of
            // ShowSpotLights, which stays hidden from the grid.
            get { return Renderer3DSettings.Default.OnlyShowSelectedSpotLight; }
            set { Renderer3DSettings.Default.OnlyShowSelectedSpotLight = value; }
        }

        /// <summary>
        /// If the light source should positioned relative to the camera.
        /// </summary>
        [Browsable(false)]
        public Boolean LightInCamera
        {
            // This is hidden from the grid, so it can only be changed from code or other UI. It is
            // persisted with the rest only when Save is called.
            get { return Renderer3DSettings.Default.LightInCamera; }
            set { Renderer3DSettings.Default.LightInCamera = value; }
        }
        #endregion
    }
}
