/*
 * Declares the per-user preview options of the 3D renderer as typed properties over the inherited
 * settings store. Each property reads and writes the store's indexer under its own name, and its
 * attribute gives the default used until a user value exists. One shared instance, Default, is
 * created once and passed through Synchronized, so the renderer, its control and the property-grid
 * wrapper all see and change the same values. No property checks or clamps what is stored.
 */
using System.Configuration;
using System.Drawing;

namespace EvviRex.Object.Renderer;

/// <summary>
/// Preview settings, kept per user. Renderer3DSettingsWrapper shows them in a property grid; the
/// renderer and its control read and write them through Default.
/// </summary>
internal sealed class Renderer3DSettings : EvviRex.Utils.SavedSettingsBase
{
    /// <summary>
    /// Synchronized marks the settings object for synchronized access and returns it, so the cast
    /// back yields this same instance; use Default rather than new instances, or changes are not
    /// shared.
    /// </summary>
    public static Renderer3DSettings Default { get; } = (Renderer3DSettings)Synchronized(new Renderer3DSettings());

    /// <summary>
    /// Every property follows one pattern: UserScopedSetting makes the value per user and writable,
    /// DefaultSettingValue holds the default as text converted to the property's type, and the
    /// indexer key must equal the property name or the lookup fails.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("300")]
    public double DefaultRotationX { get => (double)this["DefaultRotationX"]; set => this["DefaultRotationX"] = value; }

    [UserScopedSetting, DefaultSettingValue("330")]
    public double DefaultRotationY { get => (double)this["DefaultRotationY"]; set => this["DefaultRotationY"] = value; }

    /// <summary>
    /// Getters unbox, so each cast must name the property's exact type: ZoomScale and PanScale are
    /// float while the rotations are double, and a mismatch throws InvalidCastException at run
    /// time.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("1")]
    public float ZoomScale { get => (float)this["ZoomScale"]; set => this["ZoomScale"] = value; }

    [UserScopedSetting, DefaultSettingValue("1")]
    public float PanScale { get => (float)this["PanScale"]; set => this["PanScale"] = value; }

    /// <summary>
    /// Bool defaults are written as True or False, the spellings Boolean parsing accepts.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("False")]
    public bool PreciseControl { get => (bool)this["PreciseControl"]; set => this["PreciseControl"] = value; }

    /// <summary>
    /// GridStep and GridSize are independent values; nothing here keeps the step above zero or
    /// smaller than the size.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("10")]
    public double GridStep { get => (double)this["GridStep"]; set => this["GridStep"] = value; }

    [UserScopedSetting, DefaultSettingValue("200")]
    public double GridSize { get => (double)this["GridSize"]; set => this["GridSize"] = value; }

    /// <summary>
    /// Three-number colour defaults are red, green and blue with full alpha, so 140, 170, 210 is
    /// opaque; named defaults below, such as White, resolve to System.Drawing known colours.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("140, 170, 210")]
    public Color BackgroundColorDay { get => (Color)this["BackgroundColorDay"]; set => this["BackgroundColorDay"] = value; }

    [UserScopedSetting, DefaultSettingValue("10, 10, 40")]
    public Color BackgroundColorNight { get => (Color)this["BackgroundColorNight"]; set => this["BackgroundColorNight"] = value; }

    [UserScopedSetting, DefaultSettingValue("100, 130, 70")]
    public Color GroundColor { get => (Color)this["GroundColor"]; set => this["GroundColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("White")]
    public Color GridColor { get => (Color)this["GridColor"]; set => this["GridColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Gray")]
    public Color GridOriginColor { get => (Color)this["GridOriginColor"]; set => this["GridOriginColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Yellow")]
    public Color NormalColor { get => (Color)this["NormalColor"]; set => this["NormalColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Magenta")]
    public Color AttachPointColor { get => (Color)this["AttachPointColor"]; set => this["AttachPointColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Red")]
    public Color SelectedAttachPointColor { get => (Color)this["SelectedAttachPointColor"]; set => this["SelectedAttachPointColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Orange")]
    public Color CrashBoxColor { get => (Color)this["CrashBoxColor"]; set => this["CrashBoxColor"] = value; }

    /// <summary>
    /// Like the backgrounds, the shadow colour is an opaque RGB triple; a translucent default would
    /// need a leading alpha as a fourth number.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("60, 60, 60")]
    public Color ShadowColor { get => (Color)this["ShadowColor"]; set => this["ShadowColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Cyan")]
    public Color BoneColor { get => (Color)this["BoneColor"]; set => this["BoneColor"] = value; }

    /// <summary>
    /// Several CFG marker colours share a default with another setting: contact points with the
    /// selected attach point (Red), engines with crash boxes (Orange), lights with normals (Yellow)
    /// and camera definitions with the grid (White).
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("Lime")]
    public Color CFGExitColor { get => (Color)this["CFGExitColor"]; set => this["CFGExitColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Red")]
    public Color CFGContactPointColor { get => (Color)this["CFGContactPointColor"]; set => this["CFGContactPointColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Orange")]
    public Color CFGEngineColor { get => (Color)this["CFGEngineColor"]; set => this["CFGEngineColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Blue")]
    public Color CFGFuelTankColor { get => (Color)this["CFGFuelTankColor"]; set => this["CFGFuelTankColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Yellow")]
    public Color CFGLightColor { get => (Color)this["CFGLightColor"]; set => this["CFGLightColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Purple")]
    public Color CFGRotorColor { get => (Color)this["CFGRotorColor"]; set => this["CFGRotorColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Silver")]
    public Color CFGSmokeSystemColor { get => (Color)this["CFGSmokeSystemColor"]; set => this["CFGSmokeSystemColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("Brown")]
    public Color CFGStationLoadColor { get => (Color)this["CFGStationLoadColor"]; set => this["CFGStationLoadColor"] = value; }

    [UserScopedSetting, DefaultSettingValue("White")]
    public Color CFGCameraDefinitionColor { get => (Color)this["CFGCameraDefinitionColor"]; set => this["CFGCameraDefinitionColor"] = value; }

    /// <summary>
    /// Of all the bool settings, only FadeParticles, ComplexShader, PreviewEnabled,
    /// ShowAttachedObjects and ShowGrid default to True; every other toggle starts off.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("False")]
    public bool PlaySounds { get => (bool)this["PlaySounds"]; set => this["PlaySounds"] = value; }

    [UserScopedSetting, DefaultSettingValue("True")]
    public bool FadeParticles { get => (bool)this["FadeParticles"]; set => this["FadeParticles"] = value; }

    /// <summary>
    /// Enum defaults are member names, FreeRotate here and Textured and Z below; renaming a
    /// ViewMode, RenderMode or Axis member without updating this text breaks the default.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("FreeRotate")]
    public ViewMode ViewMode { get => (ViewMode)this["ViewMode"]; set => this["ViewMode"] = value; }

    [UserScopedSetting, DefaultSettingValue("Textured")]
    public RenderMode RenderMode { get => (RenderMode)this["RenderMode"]; set => this["RenderMode"] = value; }

    /// <summary>
    /// RenderUV is a plain int defaulting to 0; no range is enforced here, so readers must cope
    /// with any stored value.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("0")]
    public int RenderUV { get => (int)this["RenderUV"]; set => this["RenderUV"] = value; }

    /// <summary>
    /// ComplexShader and ForceSimpleShader are stored independently, so nothing here stops both
    /// from being true at once.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("True")]
    public bool ComplexShader { get => (bool)this["ComplexShader"]; set => this["ComplexShader"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ForceSimpleShader { get => (bool)this["ForceSimpleShader"]; set => this["ForceSimpleShader"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ShowShaderWarnings { get => (bool)this["ShowShaderWarnings"]; set => this["ShowShaderWarnings"] = value; }

    [UserScopedSetting, DefaultSettingValue("True")]
    public bool PreviewEnabled { get => (bool)this["PreviewEnabled"]; set => this["PreviewEnabled"] = value; }

    [UserScopedSetting, DefaultSettingValue("True")]
    public bool ShowAttachedObjects { get => (bool)this["ShowAttachedObjects"]; set => this["ShowAttachedObjects"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ShowAttachedModels { get => (bool)this["ShowAttachedModels"]; set => this["ShowAttachedModels"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ShowSpotLights { get => (bool)this["ShowSpotLights"]; set => this["ShowSpotLights"] = value; }

    [UserScopedSetting, DefaultSettingValue("True")]
    public bool ShowGrid { get => (bool)this["ShowGrid"]; set => this["ShowGrid"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ShowNormals { get => (bool)this["ShowNormals"]; set => this["ShowNormals"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ShowBoundingBox { get => (bool)this["ShowBoundingBox"]; set => this["ShowBoundingBox"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ShowCrashBoxes { get => (bool)this["ShowCrashBoxes"]; set => this["ShowCrashBoxes"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ShowBones { get => (bool)this["ShowBones"]; set => this["ShowBones"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ShowCFGPoints { get => (bool)this["ShowCFGPoints"]; set => this["ShowCFGPoints"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ShowShadows { get => (bool)this["ShowShadows"]; set => this["ShowShadows"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ShowGround { get => (bool)this["ShowGround"]; set => this["ShowGround"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ShowParticleEffects { get => (bool)this["ShowParticleEffects"]; set => this["ShowParticleEffects"] = value; }

    /// <summary>
    /// GroundOffset is a signed double defaulting to 0, with no limits.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("0")]
    public double GroundOffset { get => (double)this["GroundOffset"]; set => this["GroundOffset"] = value; }

    [UserScopedSetting, DefaultSettingValue("Z")]
    public Axis GroundUp { get => (Axis)this["GroundUp"]; set => this["GroundUp"] = value; }

    /// <summary>
    /// Both wireframe widths are floats, 1 and 3 by default; nothing keeps the highlight width
    /// above the normal one.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("1")]
    public float WireframeLineWidth { get => (float)this["WireframeLineWidth"]; set => this["WireframeLineWidth"] = value; }

    [UserScopedSetting, DefaultSettingValue("3")]
    public float WireframeLineWidthHighlight { get => (float)this["WireframeLineWidthHighlight"]; set => this["WireframeLineWidthHighlight"] = value; }

    /// <summary>
    /// SpotLightStep, like GridStep, has no lower bound here, so zero or negative values can be
    /// stored.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("10")]
    public double SpotLightStep { get => (double)this["SpotLightStep"]; set => this["SpotLightStep"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool OnlyShowSelectedSpotLight { get => (bool)this["OnlyShowSelectedSpotLight"]; set => this["OnlyShowSelectedSpotLight"] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool LightInCamera { get => (bool)this["LightInCamera"]; set => this["LightInCamera"] = value; }

    /// <summary>
    /// Azimuth and elevation both default to 45 and are stored as doubles without wrapping or
    /// clamping.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("45")]
    public double LightAzimuth { get => (double)this["LightAzimuth"]; set => this["LightAzimuth"] = value; }

    [UserScopedSetting, DefaultSettingValue("45")]
    public double LightElevation { get => (double)this["LightElevation"]; set => this["LightElevation"] = value; }

    /// <summary>
    /// The default diffuse 0.8 and ambient 0.4 sum to 1.2; neither strength, nor their sum, is
    /// limited here.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("0.8")]
    public double DiffuseLightStrength { get => (double)this["DiffuseLightStrength"]; set => this["DiffuseLightStrength"] = value; }

    [UserScopedSetting, DefaultSettingValue("0.4")]
    public double AmbientLightStrength { get => (double)this["AmbientLightStrength"]; set => this["AmbientLightStrength"] = value; }

    /// <summary>
    /// As with the other float settings, this getter's cast must stay float to match the stored
    /// value.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("1")]
    public float InteractiveEditSymbolScale { get => (float)this["InteractiveEditSymbolScale"]; set => this["InteractiveEditSymbolScale"] = value; }
}
