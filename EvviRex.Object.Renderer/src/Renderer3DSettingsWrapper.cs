/*
 * Exposes the 3D renderer's settings as static properties, each reading and writing the matching
 * value on the shared Renderer3DSettings.Default object. Every get and set goes straight through
 * to that object on each access, with no cached copy and no checks in between. Reset and Save also
 * forward to that same object, so code that sets a property and then calls Save acts on one shared
 * store. System.ComponentModel attributes give the user-facing values a category and description,
 * and mark the rest Browsable(false) so a property browser leaves them out.
 */
using EvviRex.Interfaces.Interfaces;
using System.ComponentModel;
using System.Drawing;

namespace EvviRex.Object.Renderer
{
    /// <summary>
    /// Holds no state of its own, and every member is static, so nothing here depends on which
    /// instance is used.
    /// </summary>
    public class Renderer3DSettingsWrapper : ISettingsWrapper
    {
        /// <summary>
        /// Forwards to Reset on Renderer3DSettings.Default; since every property below reads
        /// through that object on each access, values read after this call are whatever Reset
        /// leaves there.
        /// </summary>
        public static void Reset()
        {
            Renderer3DSettings.Default.Reset(); 
        }

        /// <summary>
        /// Forwards to Save on the shared settings object; the setters below only change that
        /// object, and this is the one place in this class that calls its Save.
        /// </summary>
        public static void Save()
        {
            Renderer3DSettings.Default.Save();
        }

        // Rotation Category
        [Description("The default rotation along the X axis when resetting the view")]
        [Category("Rotation")]
        [Browsable(true)]
        public static double DefaultRotationX { get => Renderer3DSettings.Default.DefaultRotationX; set => Renderer3DSettings.Default.DefaultRotationX = value; }

        /// <summary>
        /// Paired with DefaultRotationX; both are doubles passed through unchanged, and no wrapping
        /// or clamping of the angle is done here.
        /// </summary>
        [Description("The default rotation along the Y axis when resetting the view")]
        [Category("Rotation")]
        [Browsable(true)]
        public static double DefaultRotationY { get => Renderer3DSettings.Default.DefaultRotationY; set => Renderer3DSettings.Default.DefaultRotationY = value; }

        // Navigation Category
        [Description("Scale used for zooming step")]
        [Category("Navigation")]
        [Browsable(true)]
        public static float ZoomScale { get => Renderer3DSettings.Default.ZoomScale; set => Renderer3DSettings.Default.ZoomScale = value; }

        /// <summary>
        /// Like ZoomScale this is a float rather than a double, matching the underlying setting it
        /// forwards to; zero or negative values are stored as given.
        /// </summary>
        [Description("Scale used for panning step")]
        [Category("Navigation")]
        [Browsable(true)]
        public static float PanScale { get => Renderer3DSettings.Default.PanScale; set => Renderer3DSettings.Default.PanScale = value; }

        /// <summary>
        /// Only the flag is kept here; no smaller step is computed in this class, so ZoomScale and
        /// PanScale return the same values whatever this flag holds.
        /// </summary>
        [Description("Precise control allows the pan and zoom to be done in smaller steps to easier look at details.")]
        [Category("Navigation")]
        [Browsable(true)]
        public static bool PreciseControl { get => Renderer3DSettings.Default.PreciseControl; set => Renderer3DSettings.Default.PreciseControl = value; }

        // Grid Category
        [Description("Distance between each line of the grid")]
        [Category("Grid")]
        [Browsable(true)]
        public static double GridStep { get => Renderer3DSettings.Default.GridStep; set => Renderer3DSettings.Default.GridStep = value; }

        /// <summary>
        /// Its description gives meters as the unit while GridStep's gives none; neither property
        /// checks that the step is positive or smaller than the size.
        /// </summary>
        [Description("Total size of the grid in meters")]
        [Category("Grid")]
        [Browsable(true)]
        public static double GridSize { get => Renderer3DSettings.Default.GridSize; set => Renderer3DSettings.Default.GridSize = value; }

        // Colors Category
        [Description("Color used for background of preview during day")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color BackgroundColor { get => Renderer3DSettings.Default.BackgroundColorDay; set => Renderer3DSettings.Default.BackgroundColorDay = value; }

        /// <summary>
        /// Unlike the background, the ground has a single color with no separate day and night
        /// values.
        /// </summary>
        [Description("Color used for ground of preview")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color GroundColor { get => Renderer3DSettings.Default.GroundColor; set => Renderer3DSettings.Default.GroundColor = value; }

        /// <summary>
        /// Counterpart of BackgroundColor, whose public name drops the Day suffix but which reads
        /// and writes BackgroundColorDay; this property uses the same name on both sides.
        /// </summary>
        [Description("Color used for background of preview during night")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color BackgroundColorNight { get => Renderer3DSettings.Default.BackgroundColorNight; set => Renderer3DSettings.Default.BackgroundColorNight = value; }

        /// <summary>
        /// Kept apart from GridOriginColor below, so the origin lines and the rest of the grid can
        /// be given different colors.
        /// </summary>
        [Description("Color used for grid")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color GridColor { get => Renderer3DSettings.Default.GridColor; set => Renderer3DSettings.Default.GridColor = value; }

        [Description("Color used for the origin lines of the grid")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color GridOriginColor { get => Renderer3DSettings.Default.GridOriginColor; set => Renderer3DSettings.Default.GridOriginColor = value; }

        /// <summary>
        /// The matching on/off value, ShowNormals, sits further down and is marked
        /// Browsable(false), so only the color carries a category and description.
        /// </summary>
        [Description("Color used to display the normals")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color NormalColor { get => Renderer3DSettings.Default.NormalColor; set => Renderer3DSettings.Default.NormalColor = value; }

        [Description("Color used to display attachpoints")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color AttachPointColor { get => Renderer3DSettings.Default.AttachPointColor; set => Renderer3DSettings.Default.AttachPointColor = value; }
        
        /// <summary>
        /// Stored as its own setting, separate from AttachPointColor, so changing one leaves the
        /// other as it was.
        /// </summary>
        [Description("Color used to display selected attachpoints")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color SelectedAttachPointColor { get => Renderer3DSettings.Default.SelectedAttachPointColor; set => Renderer3DSettings.Default.SelectedAttachPointColor = value; }
        
        /// <summary>
        /// Its on/off counterpart is ShowCrashBoxes further down, which has no category.
        /// </summary>
        [Description("Color used to display crashboxes")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color CrashBoxColor { get => Renderer3DSettings.Default.CrashBoxColor; set => Renderer3DSettings.Default.CrashBoxColor = value; }

        [Description("Color used to display shadows")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color ShadowColor { get => Renderer3DSettings.Default.ShadowColor; set => Renderer3DSettings.Default.ShadowColor = value; }

        /// <summary>
        /// Its on/off counterpart is ShowBones further down, likewise hidden from a property
        /// browser.
        /// </summary>
        [Description("Color used to display bones")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color BoneColor { get => Renderer3DSettings.Default.BoneColor; set => Renderer3DSettings.Default.BoneColor = value; }

        /// <summary>
        /// First of the CFG color values; each CFG kind from here to CFGCameraDefinitionColor has
        /// its own setting, while the only CFG on/off value below is the single ShowCFGPoints.
        /// </summary>
        [Description("Color used to display CFG exits")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color CFGExitColor { get => Renderer3DSettings.Default.CFGExitColor; set => Renderer3DSettings.Default.CFGExitColor = value; }

        [Description("Color used to display CFG contact points")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color CFGContactPointColor { get => Renderer3DSettings.Default.CFGContactPointColor; set => Renderer3DSettings.Default.CFGContactPointColor = value; }

        [Description("Color used to display CFG engines")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color CFGEngineColor { get => Renderer3DSettings.Default.CFGEngineColor; set => Renderer3DSettings.Default.CFGEngineColor = value; }

        [Description("Color used to display CFG fuel tanks")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color CFGFuelTankColor { get => Renderer3DSettings.Default.CFGFuelTankColor; set => Renderer3DSettings.Default.CFGFuelTankColor = value; }

        [Description("Color used to display CFG lights")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color CFGLightColor { get => Renderer3DSettings.Default.CFGLightColor; set => Renderer3DSettings.Default.CFGLightColor = value; }

        [Description("Color used to display CFG rotors")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color CFGRotorColor { get => Renderer3DSettings.Default.CFGRotorColor; set => Renderer3DSettings.Default.CFGRotorColor = value; }

        [Description("Color used to display CFG smoke systems")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color CFGSmokeSystemColor { get => Renderer3DSettings.Default.CFGSmokeSystemColor; set => Renderer3DSettings.Default.CFGSmokeSystemColor = value; }

        [Description("Color used to display CFG station loads")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color CFGStationLoadColor { get => Renderer3DSettings.Default.CFGStationLoadColor; set => Renderer3DSettings.Default.CFGStationLoadColor = value; }

        /// <summary>
        /// Last entry in the Colors category; every Color property in this class holds a
        /// System.Drawing.Color.
        /// </summary>
        [Description("Color used to display CFG camera definitions")]
        [Category("Colors")]
        [Browsable(true)]
        public static Color CFGCameraDefinitionColor { get => Renderer3DSettings.Default.CFGCameraDefinitionColor; set => Renderer3DSettings.Default.CFGCameraDefinitionColor = value; }

        // Particles Category
        [Description("Play the sounds of attached special effects")]
        [Category("Particles")]
        [Browsable(true)]
        public static bool PlaySounds { get => Renderer3DSettings.Default.PlaySounds; set => Renderer3DSettings.Default.PlaySounds = value; }

        /// <summary>
        /// Both Particles values are booleans; ShowParticleEffects, further down, is a separate
        /// hidden value outside this category.
        /// </summary>
        [Description("Fade particles in and out")]
        [Category("Particles")]
        [Browsable(true)]
        public static bool FadeParticles { get => Renderer3DSettings.Default.FadeParticles; set => Renderer3DSettings.Default.FadeParticles = value; }

        // General (not grouped in UI)
        [Browsable(false)]
        public static ViewMode ViewMode { get => Renderer3DSettings.Default.ViewMode; set => Renderer3DSettings.Default.ViewMode = value; }

        /// <summary>
        /// ViewMode, RenderMode and GroundUp are typed as ViewMode, RenderMode and Axis, so their
        /// allowed values come from those types rather than from any check here.
        /// </summary>
        [Browsable(false)]
        public static RenderMode RenderMode { get => Renderer3DSettings.Default.RenderMode; set => Renderer3DSettings.Default.RenderMode = value; }

        /// <summary>
        /// ForceSimpleShader further down is a separate browsable setting, and this class does not
        /// link the two, so both can be true at once.
        /// </summary>
        [Browsable(false)]
        public static bool ComplexShader { get => Renderer3DSettings.Default.ComplexShader; set => Renderer3DSettings.Default.ComplexShader = value; }

        /// <summary>
        /// The Show values from here on are plain booleans with no Category or Description, each
        /// hidden with Browsable(false).
        /// </summary>
        [Browsable(false)]
        public static bool ShowAttachedObjects { get => Renderer3DSettings.Default.ShowAttachedObjects; set => Renderer3DSettings.Default.ShowAttachedObjects = value; }

        [Browsable(false)]
        public static bool ShowSpotLights { get => Renderer3DSettings.Default.ShowSpotLights; set => Renderer3DSettings.Default.ShowSpotLights = value; }

        [Browsable(false)]
        public static bool ShowGrid { get => Renderer3DSettings.Default.ShowGrid; set => Renderer3DSettings.Default.ShowGrid = value; }

        [Browsable(false)]
        public static bool ShowNormals { get => Renderer3DSettings.Default.ShowNormals; set => Renderer3DSettings.Default.ShowNormals = value; }

        [Browsable(false)]
        public static bool ShowBoundingBox { get => Renderer3DSettings.Default.ShowBoundingBox; set => Renderer3DSettings.Default.ShowBoundingBox = value; }

        [Browsable(false)]
        public static bool ShowCrashBoxes { get => Renderer3DSettings.Default.ShowCrashBoxes; set => Renderer3DSettings.Default.ShowCrashBoxes = value; }

        [Browsable(false)]
        public static bool ShowBones { get => Renderer3DSettings.Default.ShowBones; set => Renderer3DSettings.Default.ShowBones = value; }

        [Browsable(false)]
        public static bool ShowCFGPoints { get => Renderer3DSettings.Default.ShowCFGPoints; set => Renderer3DSettings.Default.ShowCFGPoints = value; }

        [Browsable(false)]
        public static bool ShowShadows { get => Renderer3DSettings.Default.ShowShadows; set => Renderer3DSettings.Default.ShowShadows = value; }

        [Browsable(false)]
        public static bool ShowGround { get => Renderer3DSettings.Default.ShowGround; set => Renderer3DSettings.Default.ShowGround = value; }

        /// <summary>
        /// A double with no unit given and no check here; GroundUp next is an Axis value, also
        /// stored without validation.
        /// </summary>
        [Browsable(false)]
        public static double GroundOffset { get => Renderer3DSettings.Default.GroundOffset; set => Renderer3DSettings.Default.GroundOffset = value; }

        [Browsable(false)]
        public static Axis GroundUp { get => Renderer3DSettings.Default.GroundUp; set => Renderer3DSettings.Default.GroundUp = value; }

        [Browsable(false)]
        public static bool ShowParticleEffects { get => Renderer3DSettings.Default.ShowParticleEffects; set => Renderer3DSettings.Default.ShowParticleEffects = value; }
        
        /// <summary>
        /// One of two values in the Shaders category with ShowShaderWarnings; a property browser
        /// groups it by its Category attribute, not by its position after the hidden values.
        /// </summary>
        [Description("Force the usage of simple shaders")]
        [Category("Shaders")]
        [Browsable(true)]
        public static bool ForceSimpleShader { get => Renderer3DSettings.Default.ForceSimpleShader; set => Renderer3DSettings.Default.ForceSimpleShader = value; }

        /// <summary>
        /// The only property in the General category; the hidden values under the earlier General
        /// comment carry no category at all.
        /// </summary>
        [Description("Determines if the preview is enabled. When not enabled no object will be shown. This reduces memory usage and might be useful if you run out of memory.")]
        [Category("General")]
        [Browsable(true)]
        public static bool PreviewEnabled { get => Renderer3DSettings.Default.PreviewEnabled; set => Renderer3DSettings.Default.PreviewEnabled = value; }

        [Description("Show warnings from the shader compiler in the event log.")]
        [Category("Shaders")]
        [Browsable(true)]
        public static bool ShowShaderWarnings { get => Renderer3DSettings.Default.ShowShaderWarnings; set => Renderer3DSettings.Default.ShowShaderWarnings = value; }

        /// <summary>
        /// A float, like the highlight width below; each is its own setting, so the two widths are
        /// set independently.
        /// </summary>
        [Description("The line wdith used to render parts in wireframe view.")]
        [Category("Wireframe")]
        [Browsable(true)]
        public static float WireframeLineWidth { get => Renderer3DSettings.Default.WireframeLineWidth; set => Renderer3DSettings.Default.WireframeLineWidth = value; }

        [Description("The line wdith used to render highlighted parts in wireframe view.")]
        [Category("Wireframe")]
        [Browsable(true)]
        public static float WireframeLineWidthHighlight { get => Renderer3DSettings.Default.WireframeLineWidthHighlight; set => Renderer3DSettings.Default.WireframeLineWidthHighlight = value; }

        /// <summary>
        /// Its description gives degrees; a value of zero or less is not rejected here.
        /// </summary>
        [Description("The step in degrees between the different lines of the spot light beam.")]
        [Category("Spot light")]
        [Browsable(true)]
        public static double SpotLightStep { get => Renderer3DSettings.Default.SpotLightStep; set => Renderer3DSettings.Default.SpotLightStep = value; }

        /// <summary>
        /// A plain flag; this class does not look at which spot light is selected.
        /// </summary>
        [Description("True if only the selected spot light beam should be drawn, false to show all of them.")]
        [Category("Spot light")]
        [Browsable(true)]
        public static bool OnlyShowSelectedSpotLight { get => Renderer3DSettings.Default.OnlyShowSelectedSpotLight; set => Renderer3DSettings.Default.OnlyShowSelectedSpotLight = value; }

        /// <summary>
        /// Hidden like the Show values although it sits among browsable ones; apart from
        /// Browsable(false) it carries no category or description.
        /// </summary>
        [Browsable(false)]
        public static bool LightInCamera{ get => Renderer3DSettings.Default.LightInCamera; set => Renderer3DSettings.Default.LightInCamera = value; }

        /// <summary>
        /// A float passed through unchanged; zero or negative scales are not rejected here.
        /// </summary>
        [Description("Scale factor applied to the interactive edit symbol")]
        [Category("Interactive edit")]
        [Browsable(true)]
        public static float InteractiveEditSymbolScale { get => Renderer3DSettings.Default.InteractiveEditSymbolScale; set => Renderer3DSettings.Default.InteractiveEditSymbolScale = value; }
    }
}
