using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Resources;

using EvviRex.Interfaces.Interfaces;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Writer;

/// <summary>
/// Static facade over ObjectWriterSettings.Default: every property reads and writes the user
/// settings object directly, so a change takes effect at once but is only persisted by Save. The
/// attributes drive the settings grid. Properties marked HasChild(true) are the switches that the
/// DependsOn properties name by their property-name string, so renaming such a property also means
/// updating those strings.
/// </summary>
public class ObjectWriterSettingsWrapper : ISettingsWrapper
{
    #region Accessors

    /// <summary>
    /// Determines if the absolute or the relative reference point is used in the ground polygon SCASM file.
    /// </summary>
    [Description("When set to true an absolute reference point is used in the ground polygon SCASM file, when set to false a relative reference point is used.")]
    [DisplayName("Absolute reference point"), Category("BglGpWriter"), Browsable(false)]
    public static bool AbsoluteReferencePoint
    {
        get
        {
            return ObjectWriterSettings.Default.AbsoluteReferencePoint;
        }
        set
        {
            // Only the in-memory settings object changes here; nothing is written to user
            // configuration until Save is called. The same holds for every setter in this class.
            ObjectWriterSettings.Default.AbsoluteReferencePoint = value;
        }
    }

    /// <summary>
    /// The axes definition to use when exporting the AC3D file.
    /// </summary>
    [Description("The axes definition to use when exporting the AC3D file.")]
    [DisplayName("AC3D axes"), Category("AC3DWriter"), Browsable(false)]
    public static Ac3DWriter.Ac3dAxes Ac3dAxes
    {
        get
        {
            return ObjectWriterSettings.Default.Ac3dAxes;
        }
        set
        {
            ObjectWriterSettings.Default.Ac3dAxes = value;
        }
    }

    /// <summary>
    /// The scaling to apply to the animation times when writing the object.
    /// </summary>
    /// <remarks>Can be used when creating XML placements for static models with animations.</remarks>
    [Description("The scaling to apply to the animation time when writing animations.")]
    [DisplayName("Animation scaling"), Category("General"), Browsable(false)]
    public static double AnimationScaling
    {
        get
        {
            return ObjectWriterSettings.Default.AnimationScaling;
        }
        set
        {
            ObjectWriterSettings.Default.AnimationScaling = value;
        }
    }

    /// <summary>
    ///  Determines if attached objects are added to all LODs or only the highest LOD.
    /// </summary>
    [Description("Add attached objects only in the highest LOD of the model instead of in all")]
    [DisplayName("Attached objects only in highest LOD"), Category("MDLWriter"), Browsable(false), HasChild(true)]
    public static bool AttachedObjectsOnlyInHighestLod
    {
        get
        {
            return ObjectWriterSettings.Default.AttachedObjectsOnlyInHighestLod;
        }
        set
        {
            ObjectWriterSettings.Default.AttachedObjectsOnlyInHighestLod = value;
        }
    }

    /// <summary>
    /// The author name to use for the object.
    /// </summary>
    [Description("Some formats allow storing the author name in them, if you specify your name here it will be embedded in the content.")]
    [DisplayName("Author name"), Category("General"), Browsable(false)]
    public static string? AuthorName
    {
        get
        {
            return ObjectWriterSettings.Default.AuthorName;
        }
        set
        {
            ObjectWriterSettings.Default.AuthorName = value;
        }
    }

    /// <summary>
    /// The author company to use for the object.
    /// </summary>
    [Description("Some formats allow storing the author company in them, if you specify your name here it will be embedded in the content.")]
    [DisplayName("Author company"), Category("General"), Browsable(false)]
    public static string? AuthorCompany
    {
        get
        {
            return ObjectWriterSettings.Default.AuthorCompany;
        }
        set
        {
            ObjectWriterSettings.Default.AuthorCompany = value;
        }
    }

    /// <summary>
    /// Automatically compile the MSFS package after exporting it.
    /// </summary>
    [Description("Compile the package directly after exporting it")]
    [Category("SceneryPackageWriter"), DisplayName("Compile package"), Browsable(false), HasChild(true)]
    public static bool CompilePackage
    {
        get
        {
            return ObjectWriterSettings.Default.CompilePackage;
        }
        set
        {
            ObjectWriterSettings.Default.CompilePackage = value;
        }
    }

    /// <summary>
    /// Use the no pause argument when compiling the MSFS package.
    /// </summary>
    [Description("Use the -nopause argument when calling FSPackageTool.")]
    [Category("SceneryPackageWriter"), DisplayName("No pause"), Browsable(false), DependsOn("CompilePackage")]
    public static bool NoPause
    {
        get
        {
            return ObjectWriterSettings.Default.NoPause;
        }
        set
        {
            ObjectWriterSettings.Default.NoPause = value;
        }
    }


    /// <summary>
    /// Use the output to separate console argument when compiling the MSFS package.
    /// </summary>
    [Description("Use the -outputtoseparateconsole argument when calling FSPackageTool.")]
    [Category("SceneryPackageWriter"), DisplayName("Output to separate console"), Browsable(false), DependsOn("CompilePackage")]
    public static bool OutputToSeparateConsole
    {
        get
        {
            return ObjectWriterSettings.Default.OutputToSeparateConsole;
        }
        set
        {
            ObjectWriterSettings.Default.OutputToSeparateConsole = value;
        }
    }

    /// <summary>
    /// When enabled explicitly set the crashbox granularity when compiling with XtoMDL.
    /// When not enabledthe default XtoMDL value is used. By default this option will be disabled.
    /// </summary>
    [Description("Set the crashbox granularity in XtoMDL. When false the default value will be used by XtoMDL.")]
    [DisplayName("Set crashbox granularity"), Category("MDLWriter"), Browsable(false), HasChild(true)]
    public static bool SetCrashboxGranularity
    {
        get
        {
            return ObjectWriterSettings.Default.SetCrashboxGranularity;
        }
        set
        {
            ObjectWriterSettings.Default.SetCrashboxGranularity = value;
        }
    }

    /// <summary>
    /// The crashbox granularity that XtoMDL uses. This setting is not used unless SetCrashboxGranularity is enabled.
    /// </summary>
    [Description("The crashbox granularity that XtoMDL uses, when SetCrashboxGranularity is true.")]
    [DisplayName("Crashbox granularity"), Category("MDLWriter"), Browsable(false), DependsOn("SetCrashboxGranularity")]
    public static double CrashboxGranularity
    {
        get
        {
            return ObjectWriterSettings.Default.CrashboxGranularity;
        }
        set
        {
            ObjectWriterSettings.Default.CrashboxGranularity = value;
        }
    }

    /// <summary>
    /// Determines if a TXT file listing the objects is created when exporting the BGL.
    /// </summary>
    [Description("Automatically create a TXT file with the listing of hte objects on export of the BGL")]
    [Category("BGLWriter"), Browsable(false), DisplayName("Create TXT list")]
    public static bool CreateTXTList
    {
        get
        {
            return ObjectWriterSettings.Default.CreateTXTList;
        }
        set
        {
            ObjectWriterSettings.Default.CreateTXTList = value;
        }
    }

    /// <summary>
    /// Determines if debug statements are printed or not.
    /// </summary>
    [Description("Enable debug mode, this will print additional debug information to the event log.")]
    [DisplayName("Debug mode"), Category("General"), Browsable(false)]
    public static bool DebugMode
    {
        get
        {
            return ObjectWriterSettings.Default.DebugMode;
        }
        set
        {
            ObjectWriterSettings.Default.DebugMode = value;
        }
    }

    /// <summary>
    /// Enable or disable the drawcall optimization. Default is enabled.
    /// </summary>
    [Description("Determine if drawcall batching should be enabled or not.")]
    [DisplayName("Drawcall batching"), Category("XWriter"), Browsable(false), HasChild(true)]
    public static bool DrawcallBatching
    {
        get
        {
            return ObjectWriterSettings.Default.DrawcallBatching;
        }
        set
        {
            ObjectWriterSettings.Default.DrawcallBatching = value;
        }
    }

    /// <summary>
    /// Enable use of LODs when the drawcall batching optimization is used. Enabling this option
    /// will break the batching optimization and result in lower framerates. Use this only if you have to.
    /// Enabling this setting does not have any impact when drawcall batching is disabled. Default is disabled.
    /// </summary>
    [Description("When drawcall batching is enabled, this setting determines if LODs are working or not. When LODs are working the batching is broken.")]
    [DisplayName("Drawcall batching working LOD"), Category("XWriter"), Browsable(false), DependsOn("DrawcallBatching")]
    public static bool DrawcallBatchingWorkingLOD
    {
        get
        {
            return ObjectWriterSettings.Default.DrawcallBatchingWorkingLOD;
        }
        set
        {
            ObjectWriterSettings.Default.DrawcallBatchingWorkingLOD = value;
        }
    }

    /// <summary>
    /// Determines if the object textures should be embedded in the MOB file
    /// </summary>
    [Description("Embed object textures in the object.")]
    [DisplayName("Embed textures"), Category("MobWriter"), Browsable(false)]
    public static bool EmbedTextures
    {
        get
        {
            return ObjectWriterSettings.Default.EmbedTextures;
        }
        set
        {
            ObjectWriterSettings.Default.EmbedTextures = value;
        }
    }

    /// <summary>
    /// Determines if when an object is compiled only the highest LOD is compiled from the object.
    /// </summary>
    [Description("Export only the highest LOD of the object when set to true (not all exporters support this topin yet)")]
    [DisplayName("Export only highest LOD"), Category("General"), Browsable(false)]
    public static bool ExportHighestLOD
    {
        get
        {
            return ObjectWriterSettings.Default.ExportHighestLOD;
        }
        set
        {
            ObjectWriterSettings.Default.ExportHighestLOD = value;
        }
    }


    /// <summary>
    /// Determines if when an object is compiled to use a custom shadow model or not.
    /// </summary>
    [Description("Ignore custom shadow model")]
    [DisplayName("Ignore custom shadow model"), Category("MDLWriter"), Browsable(false)]
    public static bool IgnoreCustomShadowModel
    {
        get
        {
            return ObjectWriterSettings.Default.IgnoreCustomShadowModel;
        }
        set
        {
            ObjectWriterSettings.Default.IgnoreCustomShadowModel = value;
        }
    }

    /// <summary>
    /// Determines if the specular color should be taken into account when exporting objects.
    /// </summary>
    [Description("Ignore specular color of model and use black specular color by default")]
    [DisplayName("Ignore specular color"), Category("FLTWriter"), Browsable(false)]
    public static bool IgnoreSpecularColor
    {
        get
        {
            return ObjectWriterSettings.Default.IgnoreSpecularColor;
        }
        set
        {
            ObjectWriterSettings.Default.IgnoreSpecularColor = value;
        }
    }

    /// <summary>
    /// Determines if the xml file is kept ater compiling the object.
    /// </summary>
    [Description("Determines if an XML file defining the object is saved while compiling the object")]
    [Category("MDLWriter"), Browsable(false)]
    public static bool Keep
    {
        get
        {
            return ObjectWriterSettings.Default.Keep;
        }
        set
        {
            ObjectWriterSettings.Default.Keep = value;
        }
    }

    /// <summary>
    /// Keep the generated ASM file or not.
    /// </summary>
    [Description("Keep the ASM files after creating the MDL")]
    [Category("MDLWriter"), Browsable(false), DisplayName("Keep ASM file")]
    public static bool KeepASMFile
    {
        get
        {
            return ObjectWriterSettings.Default.KeepASMFile;
        }
        set
        {
            ObjectWriterSettings.Default.KeepASMFile = value;
        }
    }

    /// <summary>
    /// Determines if the MDL file is kept ater compiling the BGL.
    /// </summary>
    [Description("Determines if the MDL file should be kept after exportig to BGL")]
    [DisplayName("Keep MDL"), Category("BGLWriter"), Browsable(false)]
    public static bool KeepMDL
    {
        get
        {
            return ObjectWriterSettings.Default.KeepMDL;
        }
        set
        {
            ObjectWriterSettings.Default.KeepMDL = value;
        }
    }


    /// <summary>
    /// Determines if the source SCASM file for ground polygons is kept after compiling the BGL.
    /// </summary>
    [Description("Keep the SCASM source file after compiling BGL")]
    [DisplayName("Keep SCA"), Category("BglGpWriter"), Browsable(false)]
    public static bool KeepSCA
    {
        get
        {
            return ObjectWriterSettings.Default.KeepSCA;
        }
        set
        {
            ObjectWriterSettings.Default.KeepSCA = value;
        }
    }

    /// <summary>
    /// Determines if the X file is kept ater compiling the object.
    /// </summary>
    [Description("Keep the X file after creating the MDL")]
    [Category("MDLWriter"), DisplayName("Keep X file"), Browsable(false)]
    public static bool KeepXFile
    {
        get
        {
            return ObjectWriterSettings.Default.KeepXFile;
        }
        set
        {
            ObjectWriterSettings.Default.KeepXFile = value;
        }
    }

    /// <summary>
    /// Determines if the sample placement XML file is kept ater compiling the BGL.
    /// </summary>
    [Description("Determines if the XML file should be kept after exportig to BGL")]
    [DisplayName("Keep XML"), Category("BGLWriter"), Browsable(false)]
    public static bool KeepXML
    {
        get
        {
            return ObjectWriterSettings.Default.KeepXML;
        }
        set
        {
            ObjectWriterSettings.Default.KeepXML = value;
        }
    }

    /// <summary>
    /// The multiplier used for LOD ranges.
    /// </summary>
    /// <remarks>
    /// This setting is currently only used for FLT files, and defines how much the maximum LOD range is extended.
    /// </remarks>
    [Description("Range multiplier used for maximum LOD range")]
    [Category("FLTWriter"), DisplayName("LOD multiplier"), Browsable(false)]
    public static double LODMultiplier
    {
        get
        {
            return ObjectWriterSettings.Default.LODMultiplier;
        }
        set
        {
            ObjectWriterSettings.Default.LODMultiplier = value;
        }
    }

    /// <summary>
    /// Long animation tweak enabled or not?
    /// </summary>
    [Description("Apply tweak to have animations of over 1024 frames working in FS2004 scenery MDL files")]
    [DisplayName("Long animation tweak"), Category("MDLWriter"), Browsable(false)]
    public static bool LongAnimationTweak
    {
        get
        {
            return ObjectWriterSettings.Default.LongAnimationTweak;
        }
        set
        {
            ObjectWriterSettings.Default.LongAnimationTweak = value;
        }
    }

    /// <summary>
    /// Preference when exporting objects with multiple representations
    /// </summary>
    [Description("This setting specifies how objects with multiple representations (e.g. external and internal model) are exported by writers that do not support writing multiple representations. The preference can either be for the active representation, the external representation or the internal representation, or each representation can be exported as a separate file. See section \ref{sec:representations} for more details about the representations.")]
    [DisplayName("Multiple representation preference"), Category("General"), Browsable(false), Supported<ShortFormat>]
    public static MultipleRepresentationPreference MultipleRepresentationPreference
    {
        get
        {
            return ObjectWriterSettings.Default.MultipleRepresentationPreference;
        }
        set
        {
            ObjectWriterSettings.Default.MultipleRepresentationPreference = value;
        }
    }

    /// <summary>
    /// Set the no crash option.
    /// </summary>
    [Description("Set the no crash option when compiling with XtoMDL")]
    [DisplayName("No crash"), Category("MDLWriter"), Browsable(false)]
    public static bool NoCrash
    {
        get
        {
            return ObjectWriterSettings.Default.NoCrash;
        }
        set
        {
            ObjectWriterSettings.Default.NoCrash = value;
        }
    }

    /// <summary>
    /// Pat tweak to remove the shadow enabled or not?
    /// </summary>
    [Description("Remove the shadow from FS2004 scenery MDL files")]
    [DisplayName("No shadow"), Category("MDLWriter"), Browsable(false)]
    public static bool NoShadow
    {
        get
        {
            return ObjectWriterSettings.Default.NoShadow;
        }
        set
        {
            ObjectWriterSettings.Default.NoShadow = value;
        }
    }

    /// <summary>
    /// Determines if only the texture name is written or also the path.
    /// </summary>
    [Description("Only write the texture name, when set to false the path is also written")]
    [Category("General"), Browsable(false), DisplayName("Only write texture name")]
    public static bool OnlyWriteTextureName
    {
        get
        {
            return ObjectWriterSettings.Default.OnlyWriteTextureName;
        }
        set
        {
            ObjectWriterSettings.Default.OnlyWriteTextureName = value;
        }
    }

    /// <summary>
    /// The type of the MSFS package, used as a hint for the load order.
    /// </summary>
    [Description("The type of MSFS package, MSFS uses this as a suggestion for the order to load packages.")]
    [DisplayName("Package order hint"), Category("SceneryPackageWriter"), Browsable(false)]
    public static PackageOrderHint PackageOrderHint
    {
        get
        {
            return ObjectWriterSettings.Default.PackageOrderHint;
        }
        set
        {
            ObjectWriterSettings.Default.PackageOrderHint = value;
        }
    }

    /// <summary>
    /// The maximum number of vertices per model part.
    /// </summary>
    [Description("The maximum number of vertices allowed per model part. When there are more vertices the part is split into multiple parts. Lowering this limit can help to prevent XtoMDL vertex list has too many vertices error.")]
    [DisplayName("Part vertex limit"), Category("MDLWriter"), Browsable(false)]
    public static int PartVertexLimit
    {
        get
        {
            return ObjectWriterSettings.Default.PartVertexLimit;
        }
        set
        {
            // Writers use this as the split threshold: a part with more vertices than this is
            // divided into several parts.
            ObjectWriterSettings.Default.PartVertexLimit = value;
        }
    }

    /// <summary>
    /// The name of the named light written for point lights.
    /// </summary>
    [Description("The name of the named light that is written for point lights.")]
    [DisplayName("Point light name"), Category("X-Plane"), Browsable(false)]
    public static string PointLightName
    {
        get
        {
            return ObjectWriterSettings.Default.PointLightName;
        }
        set
        {
            ObjectWriterSettings.Default.PointLightName = value;
        }
    }

    /// <summary>
    /// Determines if the color is written after the position for point lights.
    /// </summary>
    [Description("Flag to indicate if for point lights the color should be written after the position.")]
    [DisplayName("Write light color"), Category("X-Plane"), Browsable(false)]
    public static bool WriteLightColor
    {
        get
        {
            return ObjectWriterSettings.Default.WriteLightColor;
        }
        set
        {
            ObjectWriterSettings.Default.WriteLightColor = value;
        }
    }

    /// <summary>
    /// Determines if the GUID of an existing MDL file is preserved when exporting.
    /// </summary>
    [Description("Preserve the GUID of the MDL when exporting. When this option is enabled the GUID will be read from the MDL file if it already exists, instead of using the GUID specified for the object.")]
    [DisplayName("Preserve GUID on export"), Category("MDLWriter"), Browsable(false)]
    public static bool PreserveGUIDOnExport
    {
        get
        {
            return ObjectWriterSettings.Default.PreserveGUIDOnExport;
        }
        set
        {
            ObjectWriterSettings.Default.PreserveGUIDOnExport = value;
        }
    }

    /// <summary>
    /// Determines if all mouse rectangles are removed or not.
    /// </summary>
    [Description("Rmove all mouse rectangles")]
    [Category("Object writer"), Browsable(false), DisplayName("Remove all mouse rectangles")]
    [Supported<ShortFormat>]
    public static bool RemoveAllMouseRectangles
    {
        get
        {
            return ObjectWriterSettings.Default.RemoveAllMouseRectangles;
        }
        set
        {
            ObjectWriterSettings.Default.RemoveAllMouseRectangles = value;
        }
    }

    /// <summary>
    /// Determines if all visibility conditions are removed or not.
    /// </summary>
    [Description("Rmove all visiblity conditions")]
    [Category("Object writer"), Browsable(false), DisplayName("Remove all visibility conditions")]
    [Supported<ShortFormat>]
    public static bool RemoveAllVisibilityConditions
    {
        get
        {
            return ObjectWriterSettings.Default.RemoveAllVisibilityConditions;
        }
        set
        {
            ObjectWriterSettings.Default.RemoveAllVisibilityConditions = value;
        }
    }

    /// <summary>
    /// Whether to rotate the object 180 degrees when writing.
    /// </summary>
    [Description("Automatically rotate the object 180 degrees around the Z axis before export.")]
    [DisplayName("Rotate 180 degrees"), Category("glTFWriter"), Browsable(false)]
    public static bool Rotate180Degrees
    {
        get
        {
            return ObjectWriterSettings.Default.Rotate180Degrees;
        }
        set
        {
            ObjectWriterSettings.Default.Rotate180Degrees = value;
        }
    }

    /// <summary>
    /// Rotate to user tweak enabled or not?
    /// </summary>
    [Description("Apply rotate to user tweak to FS2004 scenery MDL file")]
    [DisplayName("Rotate to user"), Category("MDLWriter"), Browsable(false)]
    public static bool RotateToUser
    {
        get
        {
            return ObjectWriterSettings.Default.RotateToUser;
        }
        set
        {
            ObjectWriterSettings.Default.RotateToUser = value;
        }
    }

    /// <summary>
    /// Rotate with wind tweak enabled or not?
    /// </summary>
    [Description("Apply rotate with wind tweak to FS2004 scenery MDL file")]
    [DisplayName("Rotate with wind"), Category("MDLWriter"), Browsable(false)]
    public static bool RotateWithWind
    {
        get
        {
            return ObjectWriterSettings.Default.RotateWithWind;
        }
        set
        {
            ObjectWriterSettings.Default.RotateWithWind = value;
        }
    }

    /// <summary>
    /// Determines if the sample placement XML file is kept ater compiling the object.
    /// </summary>
    [Description("Determines if a sample placement XML file is generated while compiling the object")]
    [DisplayName("Sample XML"), Category("MDLWriter"), Browsable(false)]
    public static bool SampleXML
    {
        get
        {
            return ObjectWriterSettings.Default.SampleXML;
        }
        set
        {
            ObjectWriterSettings.Default.SampleXML = value;
        }
    }

    /// <summary>
    /// Determines if smoothing is set as a separate vertex list triangle or not.
    /// </summary>
    [Description("When set to true smooth shaded polygons are exported as a separate part with smoothing applied.")]
    [DisplayName("Set smoothing"), Category("FSCWriter"), Browsable(false)]
    public static bool SetSmoothing
    {
        get
        {
            return ObjectWriterSettings.Default.SetSmoothing;
        }
        set
        {
            ObjectWriterSettings.Default.SetSmoothing = value;
        }
    }

    /// <summary>
    /// Use white color for textures polygons instead of FSX color defined in the file.
    /// </summary>
    [Description("Use a white color as diffuse and ambient for textures polygons")]
    [DisplayName("Textured polygons white"), Category("FLTWriter"), Browsable(false)]
    public static bool TexturedPolygonsWhite
    {
        get
        {
            return ObjectWriterSettings.Default.TexturedPolygonsWhite;
        }
        set
        {
            ObjectWriterSettings.Default.TexturedPolygonsWhite = value;
        }
    }

    /// <summary>
    /// The size of hte thumbnail image of the package
    /// </summary>
    [Description("The size of hte thumbnail image of the package")]
    [DisplayName("Thumbnail size"), Category("FLTWriter"), Browsable(false)]
    public static MsfsThumbnailSize MsfsThumbnailSize
    {
        get
        {
            return ObjectWriterSettings.Default.MsfsThumbnailSize;
        }
        set
        {
            ObjectWriterSettings.Default.MsfsThumbnailSize = value;
        }
    }

    /// <summary>
    /// Determines if ATTR files are written with seasonal textures.
    /// </summary>
    [Description("Write ATTR files for the textures")]
    [DisplayName("Write ATTR file"), Category("FLTWriter"), Browsable(false)]
    public static bool WriteATTR
    {
        get
        {
            return ObjectWriterSettings.Default.WriteATTR;
        }
        set
        {
            ObjectWriterSettings.Default.WriteATTR = value;
        }
    }

    /// <summary>
    /// Write the object textures.
    /// </summary>
    [Description("Write the object textures as well when exporting it.")]
    [DisplayName("Write textures"), Category("Textures"), Browsable(false), HasChild(true)]
    public static bool WriteTextures
    {
        get
        {
            return ObjectWriterSettings.Default.WriteTextures;
        }
        set
        {
            ObjectWriterSettings.Default.WriteTextures = value;
        }
    }


    /// <summary>
    /// The format to use when writing textures.
    /// </summary>
    [Description("The format used to write the object textures.")]
    [Category("Textures"), Browsable(false), DisplayName("Texture format"), DependsOn("WriteTextures")]
    public static TextureFormatWrite WriteTextureFormat
    {
        get
        {
            return ObjectWriterSettings.Default.WriteTextureFormat;
        }
        set
        {
            ObjectWriterSettings.Default.WriteTextureFormat = value;
        }
    }

    /// <summary>
    /// Determines if existing textures should be overwritten when writing the textures.
    /// </summary>
    [Description("Overwrite existing texture when writing the object textures.")]
    [DisplayName("Overwrite existing textures"), Category("Textures"), Browsable(false), DependsOn("WriteTextures")]
    public static bool WriteTextureOverwriteExisting
    {
        get
        {
            return ObjectWriterSettings.Default.WriteTextureOverwriteExisting;
        }
        set
        {
            ObjectWriterSettings.Default.WriteTextureOverwriteExisting = value;
        }
    }

    /// <summary>
    /// The folder to write the textures to.
    /// </summary>
    [Description("The folder to write the textures to.")]
    [DisplayName("Texture folder"), Category("Textures"), Browsable(false), DependsOn("WriteTextures"), FolderSelectDialog]
    public static string WriteTextureFolder
    {
        get
        {
            return ObjectWriterSettings.Default.WriteTextureFolder;
        }
        set
        {
            ObjectWriterSettings.Default.WriteTextureFolder = value;
        }
    }

    /// <summary>
    /// The required size type for the textures.
    /// </summary>
    [Description("The required size type for the textures.")]
    [DisplayName("Required size type"), Category("Textures"), Browsable(false), DependsOn("WriteTextures")]
    public static TextureSizeType WriteTextureRequiredSize
    {
        get
        {
            return ObjectWriterSettings.Default.WriteTextureRequiredSize;
        }
        set
        {
            ObjectWriterSettings.Default.WriteTextureRequiredSize = value;
        }
    }

    /// <summary>
    /// Write MSFS XML file with the textures.
    /// </summary>
    [Description("Write MSFS XML file together with he textures.")]
    [DisplayName("Write MSFS texture XML"), Category("Textures"), Browsable(false), DependsOn("WriteTextures")]
    public static bool WriteTextureMsfsXml
    {
        get
        {
            return ObjectWriterSettings.Default.WriteTextureMsfsXml;
        }
        set
        {
            ObjectWriterSettings.Default.WriteTextureMsfsXml = value;
        }
    }

    /// <summary>
    /// Enable the unlimited export tweak
    /// </summary>
    [Description("Apply tweaks of the FS2004 Unlimited Export (ULE) system to go over the 4 mm weld limit and the 65k polygon limit of MakeMDL")]
    [DisplayName("Unlimited export tweak"), Category("MDLWriter"), Browsable(false), HasChild(true)]
    public static bool UnlimitedExportTweak
    {
        get
        {
            return ObjectWriterSettings.Default.UnlimitedExportTweak;
        }
        set
        {
            ObjectWriterSettings.Default.UnlimitedExportTweak = value;
        }
    }

    /// <summary>
    /// The scale factor to apply to the model during the unlimited export tweak.
    /// </summary>
    [Description("The scale factor to apply to the model during the unlimited export tweak.")]
    [DisplayName("Unlimited export scale"), Category("MDLWriter"), Browsable(false), DependsOn("UnlimitedExportTweak")]
    public static UnlimitedExportScale UnlimitedExportTweakScale
    {
        get
        {
            // The wrapper property name differs from the underlying setting name
            // (UnlimitedExportScale), so a search for one name will not find the other.
            return ObjectWriterSettings.Default.UnlimitedExportScale;
        }
        set
        {
            ObjectWriterSettings.Default.UnlimitedExportScale = value;
        }
    }

    /// <summary>
    /// Enable the high quality shadow with the unlimited export tweak.
    /// </summary>
    [Description("Use high quality shadow model.")]
    [DisplayName("High quality shadow"), Category("MDLWriter"), Browsable(false), DependsOn("UnlimitedExportTweak")]
    public static bool HighQualityShadow
    {
        get
        {
            return ObjectWriterSettings.Default.HighQualityShadow;
        }
        set
        {
            ObjectWriterSettings.Default.HighQualityShadow = value;
        }
    }

    /// <summary>
    /// Determines if effect controllers are used when placing effects
    /// </summary>
    [Description("Use an effect controller when placing light effects.")]
    [DisplayName("Use effect controller"), Category("XWriter"), Browsable(false)]
    public static bool UseEffectController
    {
        get
        {
            return ObjectWriterSettings.Default.UseEffectController;
        }
        set
        {
            ObjectWriterSettings.Default.UseEffectController = value;
        }
    }

    /// <summary>
    /// Determines if a material script is used when writing seasonal textures to P3D v4 or higher or if the old style visibility condition based approach should be used.
    /// </summary>
    [Description("When set to true a material script is used when exporting seasonal textures to Prepar3D v4 and above. When false visibility conditions are used.")]
    [DisplayName("Use season material script"), Category("XWriter"), Browsable(false)]
    public static bool UseSeasonMaterialScript
    {
        get
        {
            return ObjectWriterSettings.Default.UseSeasonMaterialScript;
        }
        set
        {
            ObjectWriterSettings.Default.UseSeasonMaterialScript = value;
        }
    }

    /// <summary>
    /// Determines if a model XML should be written. Possible values are Yes, No, or "when not exists"
    /// </summary>
    [Description("Specifies if a model XML should be written. Possible values are Yes, No or only when the model XML file does not exist.")]
    [DisplayName("Write model XML"), Category("glTFWriter"), Browsable(false), HasChild(true)]
    public static WriteModelXml WriteModelXml
    {
        get
        {
            return ObjectWriterSettings.Default.WriteModelXml;
        }
        set
        {
            ObjectWriterSettings.Default.WriteModelXml = value;
        }
    }

    /// <summary>
    /// Determines if support for auto generating LODs is added to the model XML.
    /// </summary>
    [Description("When set to true to option to auto generate LODs for MSFS 2024 is added to the model XML file.")]
    [DisplayName("Auto generate LODs"), Category("glTFWriter"), Browsable(false), DependsOn("WriteModelXml")]
    public static bool AutoGenerateLods
    {
        get
        {
            return ObjectWriterSettings.Default.AutoGenerateLods;
        }
        set
        {
            ObjectWriterSettings.Default.AutoGenerateLods = value;
        }
    }

    /// <summary>
    /// Determines if support limiting the min size based on vertex count is used when exporting to MSFS 2024.
    /// </summary>
    [Description("For MSFS 2024, limit the minimum size when exporting to glTF based on the values allowed according to the SDK table.")]
    [DisplayName("Limit MinSze based on vertex count"), Category("glTFWriter"), Browsable(false), DependsOn("WriteModelXml")]
    public static bool LimitMinSizeBasedOnVertexCount
    {
        get
        {
            return ObjectWriterSettings.Default.LimitMinSizeBasedOnVertexCount;
        }
        set
        {
            ObjectWriterSettings.Default.LimitMinSizeBasedOnVertexCount = value;
        }
    }

    /// <summary>
    /// The offset to apply for polygons with ZBias.
    /// </summary>
    [Description("The offset to apply for FSX polygons with a ZBias value")]
    [DisplayName("Z-bias offet"), Category("XWriter"), Browsable(false)]
    public static double ZBiasOffset
    {
        get
        {
            return ObjectWriterSettings.Default.ZBiasOffset;
        }
        set
        {
            ObjectWriterSettings.Default.ZBiasOffset = value;
        }
    }

    /// <summary>
    /// The path to the AeroFly FS 2 Content Converter compiler.
    /// </summary>
    [Description("The path to the AeroFly FS2 Content Converter tool")]
    [Category("AeroFly"), Browsable(true), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string AeroFlyContentConverterPath
    {
        get
        {
            // Unlike most options, the tool paths are Browsable(true) and use the file name
            // editor, so they are the entries the grid shows with a file picker.
            return ObjectWriterSettings.Default.AeroFlyContentConverterPath;
        }
        set
        {
            ObjectWriterSettings.Default.AeroFlyContentConverterPath = value;
        }
    }

    /// <summary>
    /// The path to the MakeMDL compiler.
    /// </summary>
    [Description("The path to the MakeMDL compiler")]
    [Category("MDLWriter"), Browsable(true), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string MakeMDLPath
    {
        get
        {
            return ObjectWriterSettings.Default.MakeMDLPath;
        }
        set
        {
            ObjectWriterSettings.Default.MakeMDLPath = value;
        }
    }

    /// <summary>
    /// The path to the FSX XtoMDL compiler.
    /// </summary>
    [Description("The path to the FSX XtoMDL compiler")]
    [Category("MDLWriter"), Browsable(true), DisplayName("FSX XtoMDL path"), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string FSX_XtoMDLPath
    {
        get
        {
            return ObjectWriterSettings.Default.FSX_XtoMDLPath;
        }
        set
        {
            ObjectWriterSettings.Default.FSX_XtoMDLPath = value;
        }
    }

    /// <summary>
    /// The path to the P3D v2 XtoMDL compiler.
    /// </summary>
    [Description("The path to the P3D v2 XtoMDL compiler")]
    [Category("MDLWriter"), Browsable(true), DisplayName("P3D v2 XtoMDL path"), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string P3Dv2_XtoMDLPath
    {
        get
        {
            return ObjectWriterSettings.Default.P3Dv2_XtoMDLPath;
        }
        set
        {
            ObjectWriterSettings.Default.P3Dv2_XtoMDLPath = value;
        }
    }

    /// <summary>
    /// The path to the P3D v4 XtoMDL compiler.
    /// </summary>
    [Description("The path to the P3D v4 XtoMDL compiler")]
    [Category("MDLWriter"), Browsable(true), DisplayName("P3D v4 XtoMDL path"), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string P3Dv4_XtoMDLPath
    {
        get
        {
            return ObjectWriterSettings.Default.P3Dv4_XtoMDLPath;
        }
        set
        {
            ObjectWriterSettings.Default.P3Dv4_XtoMDLPath = value;
        }
    }

    /// <summary>
    /// The path to the P3D v4.4 XtoMDL compiler.
    /// </summary>
    [Description("The path to the P3D v4.4 XtoMDL compiler")]
    [Category("MDLWriter"), Browsable(true), DisplayName("P3D v4.4 XtoMDL path"), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string P3Dv44_XtoMDLPath
    {
        get
        {
            return ObjectWriterSettings.Default.P3Dv44_XtoMDLPath;
        }
        set
        {
            ObjectWriterSettings.Default.P3Dv44_XtoMDLPath = value;
        }
    }

    /// <summary>
    /// The path to the shp2vec compiler.
    /// </summary>
    [Description("The path to the shp2vec compiler")]
    [Category("BGLXFlatWriter"), Browsable(true), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string shp2vecPath
    {
        get
        {
            return ObjectWriterSettings.Default.shp2vecPath;
        }
        set
        {
            ObjectWriterSettings.Default.shp2vecPath = value;
        }
    }

    /// <summary>
    /// The path to the resample compiler.
    /// </summary>
    [Description("The path to the resample compiler")]
    [Browsable(false), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string resamplePath
    {
        get
        {
            return ObjectWriterSettings.Default.resamplePath;
        }
        set
        {
            ObjectWriterSettings.Default.resamplePath = value;
        }
    }

    /// <summary>
    /// The path to the FSX BGLComp compiler.
    /// </summary>
    [Description("The path to the FSX BGLComp compiler")]
    [Category("BGLWriter"), Browsable(true), DisplayName("FSX BGLComp path"), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string FSX_BGLCompPath
    {
        get
        {
            return ObjectWriterSettings.Default.FSX_BGLCompPath;
        }
        set
        {
            ObjectWriterSettings.Default.FSX_BGLCompPath = value;
        }
    }

    /// <summary>
    /// The path to the P3D v2 BGLComp compiler.
    /// </summary>
    [Description("The path to the P3D v2 BGLComp compiler")]
    [Category("BGLWriter"), Browsable(true), DisplayName("P3D v2 BGLComp path"), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string P3Dv2_BGLCompPath
    {
        get
        {
            return ObjectWriterSettings.Default.P3Dv2_BGLCompPath;
        }
        set
        {
            ObjectWriterSettings.Default.P3Dv2_BGLCompPath = value;
        }
    }

    /// <summary>
    /// The path to the P3D v4 BGLComp compiler.
    /// </summary>
    [Description("The path to the P3D v4 BGLComp compiler")]
    [Category("BGLWriter"), Browsable(true), DisplayName("P3D v4 BGLComp path"), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string P3Dv4_BGLCompPath
    {
        get
        {
            return ObjectWriterSettings.Default.P3Dv4_BGLCompPath;
        }
        set
        {
            ObjectWriterSettings.Default.P3Dv4_BGLCompPath = value;
        }
    }

    /// <summary>
    /// The path to the P3D v4.4 BGLComp compiler.
    /// </summary>
    [Description("The path to the P3D v4.4 BGLComp compiler")]
    [Category("BGLWriter"), Browsable(true), DisplayName("P3D v4.4 BGLComp path"), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string P3Dv44_BGLCompPath
    {
        get
        {
            return ObjectWriterSettings.Default.P3Dv44_BGLCompPath;
        }
        set
        {
            ObjectWriterSettings.Default.P3Dv44_BGLCompPath = value;
        }
    }

    /// <summary>
    /// The path to the FS2004 BGLComp compiler.
    /// </summary>
    [Description("The path to the FS2004 BGLComp compiler")]
    [Category("BGLWriter"), Browsable(true), DisplayName("FS2004 BGLComp path"), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string FS2004_BGLCompPath
    {
        get
        {
            return ObjectWriterSettings.Default.FS2004_BGLCompPath;
        }
        set
        {
            ObjectWriterSettings.Default.FS2004_BGLCompPath = value;
        }
    }

    /// <summary>
    /// The path to the MSFS 2020 FSPackageTool compiler.
    /// </summary>
    [Description("The path to the MSFS 2020 FSPackageTool compiler")]
    [Category("SceneryPackageWriter"), Browsable(true), DisplayName("MSFS 2020 FSPackageTool path"), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string Msfs2020FsPackageToolPath
    {
        get
        {
            // The setting is spelled with FSPackageTool while the wrapper uses FsPackageTool; keep
            // both names in mind when renaming.
            return ObjectWriterSettings.Default.Msfs2020FSPackageToolPath;
        }
        set
        {
            ObjectWriterSettings.Default.Msfs2020FSPackageToolPath = value;
        }
    }

    /// <summary>
    /// The path to the MSFS 2024 FSPackageTool compiler.
    /// </summary>
    [Description("The path to the MSFS 2024 FSPackageTool compiler")]
    [Category("SceneryPackageWriter"), Browsable(true), DisplayName("MSFS 2024 FSPackageTool path"), EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public static string Msfs2024FsPackageToolPath
    {
        get
        {
            return ObjectWriterSettings.Default.Msfs2024FSPackageToolPath;
        }
        set
        {
            ObjectWriterSettings.Default.Msfs2024FSPackageToolPath = value;
        }
    }
    #endregion
    #region Methods

    /// <summary>
    /// Restores the defaults and then runs auto detection again. Without the second step every tool
    /// path would fall back to its default value instead of being re-detected on this machine. Save
    /// is not called, so the reset stays in memory until Save runs.
    /// </summary>
    public static void Reset()
    {
        // This must run before auto detection. Each detector leaves alone any path that already
        // points to an existing file, so running them first would let stale paths survive the
        // reset.
        ObjectWriterSettings.Default.Reset();
        AutoDetectSettings();
    }

    public static void Save()
    {
        ObjectWriterSettings.Default.Save();
    }

    /// <summary>
    /// Auto detect the XtoMDL path
    /// </summary>
    private static void AutoDetectXtoMdlPath()
    {
        // Each detector is independent and only fills in a path whose current value is not an
        // existing file, so this order does not matter.
        AutoDetectFsxXtoMdlPath();
        AutoDetectP3dv2XtoMdlPath();
        AutoDetectP3dv4XtoMdlPath();
        AutoDetectP3dv44XtoMdlPath();
    }

    /// <summary>
    /// Auto detect the P3Dv4.4 path
    /// </summary>
    private static void AutoDetectP3dv44XtoMdlPath()
    {
        // A configured path that already exists is kept as it is; detection only runs when it does
        // not.
        if (!File.Exists(P3Dv44_XtoMDLPath))
        {
            // The newest SDK is tried first (v6, then v5, then v4), so a machine with several SDKs
            // gets the newest compiler. v6 uses the "common" plugin folder, while v5 and v4 use
            // "3dsm2012".
            string toolPath = FsRegistry.P3Dv6SDKPath + @"\modeling\3ds max\common\plugins\xtomdl.exe";
            if (!File.Exists(toolPath))
            {
                toolPath = FsRegistry.P3Dv5SDKPath + @"\modeling\3ds max\3dsm2012\plugins\xtomdl.exe";
                if (!File.Exists(toolPath))
                {
                    // The v4 SDK is the last fallback. Its compiler only qualifies when its file
                    // version is 4.4 or later within major version 4.
                    toolPath = FsRegistry.P3Dv4SDKPath + @"\modeling\3ds max\3dsm2012\plugins\xtomdl.exe";
                    if (File.Exists(toolPath))
                    {
                        var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(toolPath);
                        // With a file version of 4.3 the minor part is below 4, so the file is
                        // rejected; 4.4 and 4.5 are accepted. Any major version other than 4 is
                        // rejected, but that check only ever sees the v4 SDK file.
                        if (version.FileMajorPart != 4 || version.FileMinorPart < 4)
                        {
                            // Clearing the path makes the following File.Exists check false, so a
                            // rejected v4 compiler leaves the setting unchanged.
                            toolPath = string.Empty;
                        }
                    }
                }
            }
            // The setting is only overwritten with a file that exists. When nothing is found, the
            // previous value, even a non-existing one, stays in place.
            if (File.Exists(toolPath))
            {
                P3Dv44_XtoMDLPath = toolPath;
            }
        }
    }

    /// <summary>
    /// Auto detect the P3Dv4 path
    /// </summary>
    private static void AutoDetectP3dv4XtoMdlPath()
    {
        if (!File.Exists(P3Dv4_XtoMDLPath))
        {
            // The order here is the reverse of the v4.4 search: the v4 SDK is tried first and
            // newer SDKs are fallbacks. No version check is done, so any v4 SDK compiler is taken.
            string toolPath = FsRegistry.P3Dv4SDKPath + @"\modeling\3ds max\3dsm2012\plugins\xtomdl.exe";
            if (!File.Exists(toolPath))
            {
                toolPath = FsRegistry.P3Dv5SDKPath + @"\modeling\3ds max\3dsm2012\plugins\xtomdl.exe";
                if (!File.Exists(toolPath))
                {
                    toolPath = FsRegistry.P3Dv6SDKPath + @"\modeling\3ds max\common\plugins\xtomdl.exe";
                }
            }
            // The path is only assigned when the candidate exists; otherwise the old value is
            // kept.
            if (File.Exists(toolPath))
            {
                P3Dv4_XtoMDLPath = toolPath;
            }
        }
    }

    /// <summary>
    /// Auto detect the P3Dv2.x path
    /// </summary>
    private static void AutoDetectP3dv2XtoMdlPath()
    {
        // This detector only runs when the registry reports a P3D v2 SDK. The composed path is
        // then stored as is.
        if (!File.Exists(P3Dv2_XtoMDLPath) && FsRegistry.P3Dv2SDKPath != null)
        {
            P3Dv2_XtoMDLPath = FsRegistry.P3Dv2SDKPath + @"\modeling sdk\3dsm2012\plugins\xtomdl.exe";
        }
    }

    /// <summary>
    /// Auto detect the FSX path
    /// </summary>
    private static void AutoDetectFsxXtoMdlPath()
    {
        // This detector only runs when the registry reports an FSX SDK. The composed path is then
        // stored as is.
        if (!File.Exists(FSX_XtoMDLPath) && FsRegistry.FSXSDKPath != null)
        {
            FSX_XtoMDLPath = FsRegistry.FSXSDKPath + @"\environment kit\modeling sdk\3DSM7\Plugins\xtomdl.exe";
        }
    }

    /// <summary>
    /// Auto detect the path to BGLComp
    /// </summary>
    private static void AutoDetectBglCompPath()
    {
        // Each detector is independent and touches only its own setting, so this order does not
        // matter.
        AutoDetectFsxBglCompPath();
        AutoDetectP3dv2BglCompPath();
        AutoDetectP3dv4BglCompPath();
        AutoDetectP3dv44BglCompPath();
    }

    /// <summary>
    /// Auto detect the path to BGLComp for P3Dv4.4
    /// </summary>
    private static void AutoDetectP3dv44BglCompPath()
    {
        // This mirrors the v4.4 XtoMDL search: newest SDK first, with the v4 SDK used only when
        // its bglcomp.exe has a file version of 4.4 or later.
        if (!File.Exists(P3Dv44_BGLCompPath))
        {
            string toolPath = FsRegistry.P3Dv6SDKPath + @"\world\scenery\bglcomp.exe";
            if (!File.Exists(toolPath))
            {
                toolPath = FsRegistry.P3Dv5SDKPath + @"\world\scenery\bglcomp.exe";
                if (!File.Exists(toolPath))
                {
                    toolPath = FsRegistry.P3Dv4SDKPath + @"\world\scenery\bglcomp.exe";
                    if (File.Exists(toolPath))
                    {
                        var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(toolPath);
                        // For example, bglcomp 4.2 or 4.3 is rejected here and left to the v4
                        // setting, which the summary of AutoDetectP3dv4BglCompPath describes as
                        // covering v4.2 and v4.3.
                        if (version.FileMajorPart != 4 || version.FileMinorPart < 4)
                        {
                            // An empty path makes the File.Exists check below fail, so the setting
                            // keeps its previous value.
                            toolPath = string.Empty;
                        }
                    }
                }
            }
            if (File.Exists(toolPath))
            {
                P3Dv44_BGLCompPath = toolPath;
            }
        }
    }

    /// <summary>
    /// Auto detect the path to BGLComp for P3Dv4.2 and v4.3
    /// </summary>
    private static void AutoDetectP3dv4BglCompPath()
    {
        if (!File.Exists(P3Dv4_BGLCompPath))
        {
            // Oldest first here: v4, then v5, then v6. The first existing file is used, without
            // checking its version.
            string toolPath = FsRegistry.P3Dv4SDKPath + @"\world\scenery\bglcomp.exe";
            if (!File.Exists(toolPath))
            {
                toolPath = FsRegistry.P3Dv5SDKPath + @"\world\scenery\bglcomp.exe";
                if (!File.Exists(toolPath))
                {
                    toolPath = FsRegistry.P3Dv6SDKPath + @"\world\scenery\bglcomp.exe";
                }
            }
            if (File.Exists(toolPath))
            {
                P3Dv4_BGLCompPath = toolPath;
            }
        }
    }

    /// <summary>
    /// Auto detect the path to BGLComp for P3Dv2.2 and v2.3
    /// </summary>
    private static void AutoDetectP3dv2BglCompPath()
    {
        // The registry entry for the P3D v2 SDK is the only condition checked here.
        if (!File.Exists(P3Dv2_BGLCompPath) && FsRegistry.P3Dv2SDKPath != null)
        {
            P3Dv2_BGLCompPath = FsRegistry.P3Dv2SDKPath + @"\environment sdk\bgl compiler sdk\bglcomp.exe";
        }
    }

    /// <summary>
    /// Auto detect the path to BGLComp for FSX
    /// </summary>
    private static void AutoDetectFsxBglCompPath()
    {
        if (!File.Exists(FSX_BGLCompPath) && FsRegistry.FSXSDKPath != null)
        {
            FSX_BGLCompPath = FsRegistry.FSXSDKPath + @"\environment kit\bgl compiler sdk\bglcomp.exe";
        }
    }

    /// <summary>
    /// Try to find the SDK paths for MSFS
    /// </summary>
    private static void AutoDetectMsfsPaths()
    {
      // Path.Combine appends the relative tools\bin part to the SDK root. The 2020 and 2024 tools
      // are detected separately, so one being present does not affect the other.
      if (!File.Exists(Msfs2020FsPackageToolPath) && FsRegistry.Msfs2020SdkPath != null)
      {
        Msfs2020FsPackageToolPath = Path.Combine(FsRegistry.Msfs2020SdkPath, @"tools\bin\FSPackageTool.exe");
      }

      if (!File.Exists(Msfs2024FsPackageToolPath) && FsRegistry.Msfs2024SdkPath != null)
      {
        Msfs2024FsPackageToolPath = Path.Combine(FsRegistry.Msfs2024SdkPath, @"tools\bin\FSPackageTool.exe");
      }
    }

    /// <summary>
    /// Try to find the terrain tool paths (shp2vec and resample)
    /// </summary>
    private static void AutoDetectTerrainToolPaths()
    {
        AutoDetectShp2VecPath();
        AutoDetectResamplePath();
    }

    /// <summary>
    /// Try to find the resample path
    /// </summary>
    private static void AutoDetectResamplePath()
    {
        // The first SDK that the registry reports wins, and the return statements stop the search.
        // The order is FSX, P3D v2, v4, v5, v6, so with FSX and P3D both installed the FSX tool is
        // chosen.
        if (!File.Exists(resamplePath))
        {
            if (FsRegistry.FSXSDKPath != null)
            {
                resamplePath = FsRegistry.FSXSDKPath + @"\environment kit\terrain sdk\resample.exe";
                // The return makes the path of the first SDK found final, even for SDKs further
                // down the list.
                return;
            }
            if (FsRegistry.P3Dv2SDKPath != null)
            {
                resamplePath = FsRegistry.P3Dv2SDKPath + @"\environment sdk\resample.exe";
                return;
            }
            if (FsRegistry.P3Dv4SDKPath != null)
            {
                resamplePath = FsRegistry.P3Dv4SDKPath + @"\world\terrain\resample.exe";
                return;
            }
            if (FsRegistry.P3Dv5SDKPath != null)
            {
                resamplePath = FsRegistry.P3Dv5SDKPath + @"\world\terrain\resample.exe";
                return;
            }
            if (FsRegistry.P3Dv6SDKPath != null)
            {
              resamplePath = FsRegistry.P3Dv6SDKPath + @"\world\terrain\resample.exe";
            }
        }
    }

    /// <summary>
    /// Try to find the shp2vec compiler
    /// </summary>
    private static void AutoDetectShp2VecPath()
    {
        // The first SDK reported wins, in the order FSX, P3D v2, P3D v4. P3D v5 and v6 are not
        // consulted here.
        if (!File.Exists(shp2vecPath))
        {
            if (FsRegistry.FSXSDKPath != null)
            {
                shp2vecPath = FsRegistry.FSXSDKPath + @"\environment kit\terrain sdk\shp2vec.exe";
                return;
            }
            if (FsRegistry.P3Dv2SDKPath != null)
            {
                shp2vecPath = FsRegistry.P3Dv2SDKPath + @"\environment sdk\shp2vec.exe";
                return;
            }
            if (FsRegistry.P3Dv4SDKPath != null)
            {
                shp2vecPath = FsRegistry.P3Dv4SDKPath + @"\world\terrain\shp2vec.exe";
            }
        }
    }

    /// <summary>
    /// Try to find the AeroFly FS 2 Content Converter path
    /// </summary>
    private static void AutoDetectAF2ToolPaths()
    {
        if (!File.Exists(AeroFlyContentConverterPath))
        {
            // The 64-bit registry view is requested explicitly, so the same key is read whether
            // the process runs as 32-bit or 64-bit. OpenSubKey returns null when the key is
            // absent, which the null-conditional check below handles.
            RegistryKey? k = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"Software\IPACS\Aerofly FS 2 Content Converter\Settings");
            // Both a missing key and a missing "Path" value skip the assignment, so the setting is
            // left as it was.
            if (k?.GetValue("Path") != null)
            {
                // The value is cast to String, so a registry value of another type would throw
                // InvalidCastException here.
                AeroFlyContentConverterPath = Path.Combine((String)k.GetValue("Path")!, "aerofly_fs_2_content_converter.exe");
            }
        }
    }

    /// <summary>
    /// Auto detect all known paths
    /// </summary>
    public static void AutoDetectSettings()
    {
        // Public entry point, also called by Reset. Every detector only replaces a path whose
        // current value is not an existing file, so running this again on a configured machine
        // changes nothing that still resolves.
        AutoDetectXtoMdlPath();
        AutoDetectBglCompPath();
        AutoDetectTerrainToolPaths();
        AutoDetectAF2ToolPaths();
        AutoDetectMsfsPaths();
    }

    #endregion
}
