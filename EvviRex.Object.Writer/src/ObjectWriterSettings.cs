/*
 * Holds the object writers' user-scoped options as typed properties over the string-keyed store of
 * SavedSettingsBase, shared through the one synchronized instance in Default. Every property reads
 * and writes the store under a key spelled exactly like its own name, and unboxes the stored
 * object to its declared type, so each key must keep holding that type. The DefaultSettingValue
 * text on each property is the value used until the user stores another: False or True for flags,
 * invariant numbers such as 1, 0 or 65535, and member names for enum options. ScaGpWriter reads
 * AbsoluteReferencePoint through Default.
 */
using System.Configuration;
using System.Diagnostics;

using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Object.Writer
{
    /// <summary>
    /// The writers' user settings (ObjectWriterSettingsWrapper shows them in the options grid).
    /// </summary>
    internal sealed partial class ObjectWriterSettings : EvviRex.Utils.SavedSettingsBase
    {
        /// <summary>
        /// Built once by the static initialiser, so all writers share one instance and see each
        /// other's changes. If Synchronized returned anything other than an ObjectWriterSettings,
        /// the cast would throw while the type initialises, and every later use of the class would
        /// fail.
        /// </summary>
        public static ObjectWriterSettings Default { get; } = (ObjectWriterSettings)Synchronized(new ObjectWriterSettings());

        /// <summary>
        /// ScaGpWriter turns this into the first RefPoint argument: abs when true, and rel when
        /// false, which is the default.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool AbsoluteReferencePoint { get => (bool)this["AbsoluteReferencePoint"]; set => this["AbsoluteReferencePoint"] = value; }
        /// <summary>
        /// The type is the Ac3dAxes enum nested in Ac3DWriter, and the default SUW is given by
        /// member name rather than by number.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("SUW")]
        public Ac3DWriter.Ac3dAxes Ac3dAxes { get => (Ac3DWriter.Ac3dAxes)this["Ac3dAxes"]; set => this["Ac3dAxes"] = value; }
        /// <summary>
        /// One of several tool and folder paths kept as plain strings. The getter only casts, so a
        /// stored null comes back as null rather than failing.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string AeroFlyContentConverterPath { get => (string)this["AeroFlyContentConverterPath"]; set => this["AeroFlyContentConverterPath"] = value; }
        /// <summary>
        /// Unboxed as double, so only a double may be stored here. An int such as 1 stored directly
        /// would make the getter throw InvalidCastException.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1")]
        public double AnimationScaling { get => (double)this["AnimationScaling"]; set => this["AnimationScaling"] = value; }
        /// <summary>
        /// Flags like this one unbox to bool, so a null stored under the key would throw on read
        /// instead of reading as false.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool AttachedObjectsOnlyInHighestLod { get => (bool)this["AttachedObjectsOnlyInHighestLod"]; set => this["AttachedObjectsOnlyInHighestLod"] = value; }
        /// <summary>
        /// Author details are free text, with no length or format check in this class.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string AuthorCompany { get => (string)this["AuthorCompany"]; set => this["AuthorCompany"] = value; }
        /// <summary>
        /// The string key and the property name must change together, or the store is asked for a
        /// key it does not have.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string AuthorName { get => (string)this["AuthorName"]; set => this["AuthorName"] = value; }
        /// <summary>
        /// Off by default like almost every flag here; only DrawcallBatching and Rotate180Degrees
        /// start as True.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool AutoGenerateLods { get => (bool)this["AutoGenerateLods"]; set => this["AutoGenerateLods"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool CompilePackage { get => (bool)this["CompilePackage"]; set => this["CompilePackage"] = value; }
        /// <summary>
        /// A double next to the separate SetCrashboxGranularity flag. This class sets no link
        /// between them: each is stored and defaulted on its own.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1")]
        public double CrashboxGranularity { get => (double)this["CrashboxGranularity"]; set => this["CrashboxGranularity"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool CreateTXTList { get => (bool)this["CreateTXTList"]; set => this["CreateTXTList"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool DebugMode { get => (bool)this["DebugMode"]; set => this["DebugMode"] = value; }
        /// <summary>
        /// Starts as True, unlike its DrawcallBatchingWorkingLOD companion below, which starts as
        /// False.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
        public bool DrawcallBatching { get => (bool)this["DrawcallBatching"]; set => this["DrawcallBatching"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool DrawcallBatchingWorkingLOD { get => (bool)this["DrawcallBatchingWorkingLOD"]; set => this["DrawcallBatchingWorkingLOD"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool EmbedTextures { get => (bool)this["EmbedTextures"]; set => this["EmbedTextures"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool ExportHighestLOD { get => (bool)this["ExportHighestLOD"]; set => this["ExportHighestLOD"] = value; }
        /// <summary>
        /// Each simulator version keeps its own compiler path under its own key, so setting one
        /// never changes another.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string FS2004_BGLCompPath { get => (string)this["FS2004_BGLCompPath"]; set => this["FS2004_BGLCompPath"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string FSX_BGLCompPath { get => (string)this["FSX_BGLCompPath"]; set => this["FSX_BGLCompPath"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string FSX_XtoMDLPath { get => (string)this["FSX_XtoMDLPath"]; set => this["FSX_XtoMDLPath"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool HighQualityShadow { get => (bool)this["HighQualityShadow"]; set => this["HighQualityShadow"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool IgnoreCustomShadowModel { get => (bool)this["IgnoreCustomShadowModel"]; set => this["IgnoreCustomShadowModel"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool IgnoreSpecularColor { get => (bool)this["IgnoreSpecularColor"]; set => this["IgnoreSpecularColor"] = value; }
        /// <summary>
        /// Keep is a key of its own, apart from the KeepASMFile, KeepMDL, KeepSCA, KeepXFile and
        /// KeepXML flags that follow; no value here is derived from another.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool Keep { get => (bool)this["Keep"]; set => this["Keep"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool KeepASMFile { get => (bool)this["KeepASMFile"]; set => this["KeepASMFile"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool KeepMDL { get => (bool)this["KeepMDL"]; set => this["KeepMDL"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool KeepSCA { get => (bool)this["KeepSCA"]; set => this["KeepSCA"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool KeepXFile { get => (bool)this["KeepXFile"]; set => this["KeepXFile"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool KeepXML { get => (bool)this["KeepXML"]; set => this["KeepXML"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool LimitMinSizeBasedOnVertexCount { get => (bool)this["LimitMinSizeBasedOnVertexCount"]; set => this["LimitMinSizeBasedOnVertexCount"] = value; }
        /// <summary>
        /// Defaults to 1 and is not range-checked here, so zero or negative multipliers are stored
        /// as given.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1")]
        public double LODMultiplier { get => (double)this["LODMultiplier"]; set => this["LODMultiplier"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool LongAnimationTweak { get => (bool)this["LongAnimationTweak"]; set => this["LongAnimationTweak"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string MakeMDLPath { get => (string)this["MakeMDLPath"]; set => this["MakeMDLPath"] = value; }
        /// <summary>
        /// The 2020 and 2024 package tool paths are separate keys, so each simulator keeps its own
        /// tool.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string Msfs2020FSPackageToolPath { get => (string)this["Msfs2020FSPackageToolPath"]; set => this["Msfs2020FSPackageToolPath"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string Msfs2024FSPackageToolPath { get => (string)this["Msfs2024FSPackageToolPath"]; set => this["Msfs2024FSPackageToolPath"] = value; }
        /// <summary>
        /// Enum setting whose default text size_412x170 is given as a MsfsThumbnailSize member
        /// name.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("size_412x170")]
        public MsfsThumbnailSize MsfsThumbnailSize { get => (MsfsThumbnailSize)this["MsfsThumbnailSize"]; set => this["MsfsThumbnailSize"] = value; }
        /// <summary>
        /// Type and property share the name MultipleRepresentationPreference; the default is the
        /// member name PreferActive.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("PreferActive")]
        public MultipleRepresentationPreference MultipleRepresentationPreference { get => (MultipleRepresentationPreference)this["MultipleRepresentationPreference"]; set => this["MultipleRepresentationPreference"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool NoCrash { get => (bool)this["NoCrash"]; set => this["NoCrash"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool NoPause { get => (bool)this["NoPause"]; set => this["NoPause"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool NoShadow { get => (bool)this["NoShadow"]; set => this["NoShadow"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool OnlyWriteTextureName { get => (bool)this["OnlyWriteTextureName"]; set => this["OnlyWriteTextureName"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool OutputToSeparateConsole { get => (bool)this["OutputToSeparateConsole"]; set => this["OutputToSeparateConsole"] = value; }
        /// <summary>
        /// The P3Dv2, P3Dv4 and P3Dv44 paths are six independent keys: a compiler path and an
        /// XtoMDL path for each version.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string P3Dv2_BGLCompPath { get => (string)this["P3Dv2_BGLCompPath"]; set => this["P3Dv2_BGLCompPath"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string P3Dv2_XtoMDLPath { get => (string)this["P3Dv2_XtoMDLPath"]; set => this["P3Dv2_XtoMDLPath"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string P3Dv44_BGLCompPath { get => (string)this["P3Dv44_BGLCompPath"]; set => this["P3Dv44_BGLCompPath"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string P3Dv44_XtoMDLPath { get => (string)this["P3Dv44_XtoMDLPath"]; set => this["P3Dv44_XtoMDLPath"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string P3Dv4_BGLCompPath { get => (string)this["P3Dv4_BGLCompPath"]; set => this["P3Dv4_BGLCompPath"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string P3Dv4_XtoMDLPath { get => (string)this["P3Dv4_XtoMDLPath"]; set => this["P3Dv4_XtoMDLPath"] = value; }
        /// <summary>
        /// The default is given as the PackageOrderHint member name CUSTOM_LOCAL_SCENERY.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("CUSTOM_LOCAL_SCENERY")]
        public PackageOrderHint PackageOrderHint { get => (PackageOrderHint)this["PackageOrderHint"]; set => this["PackageOrderHint"] = value; }
        /// <summary>
        /// The only int setting. The getter unboxes to int, so storing a long or a double under
        /// this key would throw on read; the default text 65535 becomes an int.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("65535")]
        public int PartVertexLimit { get => (int)this["PartVertexLimit"]; set => this["PartVertexLimit"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string PointLightName { get => (string)this["PointLightName"]; set => this["PointLightName"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool PreserveGUIDOnExport { get => (bool)this["PreserveGUIDOnExport"]; set => this["PreserveGUIDOnExport"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool RemoveAllMouseRectangles { get => (bool)this["RemoveAllMouseRectangles"]; set => this["RemoveAllMouseRectangles"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool RemoveAllVisibilityConditions { get => (bool)this["RemoveAllVisibilityConditions"]; set => this["RemoveAllVisibilityConditions"] = value; }
        /// <summary>
        /// The key keeps the lower-case first letter of the property, and both must stay spelled
        /// the same.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string resamplePath { get => (string)this["resamplePath"]; set => this["resamplePath"] = value; }
        /// <summary>
        /// Defaults to True, while the two rotation flags after it default to False and are stored
        /// independently.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
        public bool Rotate180Degrees { get => (bool)this["Rotate180Degrees"]; set => this["Rotate180Degrees"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool RotateToUser { get => (bool)this["RotateToUser"]; set => this["RotateToUser"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool RotateWithWind { get => (bool)this["RotateWithWind"]; set => this["RotateWithWind"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SampleXML { get => (bool)this["SampleXML"]; set => this["SampleXML"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SetCrashboxGranularity { get => (bool)this["SetCrashboxGranularity"]; set => this["SetCrashboxGranularity"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SetSmoothing { get => (bool)this["SetSmoothing"]; set => this["SetSmoothing"] = value; }
        /// <summary>
        /// Like resamplePath, this is spelled with a lower-case first letter in both the key and
        /// the property.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string shp2vecPath { get => (string)this["shp2vecPath"]; set => this["shp2vecPath"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool TexturedPolygonsWhite { get => (bool)this["TexturedPolygonsWhite"]; set => this["TexturedPolygonsWhite"] = value; }
        /// <summary>
        /// The default is the UnlimitedExportScale member One, parsed from its name rather than
        /// from an enum number.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("One")]
        public UnlimitedExportScale UnlimitedExportScale { get => (UnlimitedExportScale)this["UnlimitedExportScale"]; set => this["UnlimitedExportScale"] = value; }
        /// <summary>
        /// A separate bool from the UnlimitedExportScale enum above; neither is derived from the
        /// other.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool UnlimitedExportTweak { get => (bool)this["UnlimitedExportTweak"]; set => this["UnlimitedExportTweak"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool UseEffectController { get => (bool)this["UseEffectController"]; set => this["UseEffectController"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool UseSeasonMaterialScript { get => (bool)this["UseSeasonMaterialScript"]; set => this["UseSeasonMaterialScript"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool WriteATTR { get => (bool)this["WriteATTR"]; set => this["WriteATTR"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool WriteLightColor { get => (bool)this["WriteLightColor"]; set => this["WriteLightColor"] = value; }
        /// <summary>
        /// The default is the WriteModelXml member WhenNotExists.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("WhenNotExists")]
        public WriteModelXml WriteModelXml { get => (WriteModelXml)this["WriteModelXml"]; set => this["WriteModelXml"] = value; }
        /// <summary>
        /// Texture output folder as plain text; the setter stores whatever string it gets, relative
        /// or not.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string WriteTextureFolder { get => (string)this["WriteTextureFolder"]; set => this["WriteTextureFolder"] = value; }
        /// <summary>
        /// Property and key are named WriteTextureFormat, while the type is TextureFormatWrite; the
        /// default DDS is a member of that type.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("DDS")]
        public TextureFormatWrite WriteTextureFormat { get => (TextureFormatWrite)this["WriteTextureFormat"]; set => this["WriteTextureFormat"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool WriteTextureMsfsXml { get => (bool)this["WriteTextureMsfsXml"]; set => this["WriteTextureMsfsXml"] = value; }
        /// <summary>
        /// The type TextureOrigin again differs from the property name. Default here is the name of
        /// an enum member, not the settings' own default.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("Default")]
        public TextureOrigin WriteTextureOrigin { get => (TextureOrigin)this["WriteTextureOrigin"]; set => this["WriteTextureOrigin"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool WriteTextureOverwriteExisting { get => (bool)this["WriteTextureOverwriteExisting"]; set => this["WriteTextureOverwriteExisting"] = value; }
        /// <summary>
        /// The default PowerOfTwo names a TextureSizeType member.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("PowerOfTwo")]
        public TextureSizeType WriteTextureRequiredSize { get => (TextureSizeType)this["WriteTextureRequiredSize"]; set => this["WriteTextureRequiredSize"] = value; }
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool WriteTextures { get => (bool)this["WriteTextures"]; set => this["WriteTextures"] = value; }
        /// <summary>
        /// The only setting whose numeric default is 0; like the other doubles, it unboxes from a
        /// stored double.
        /// </summary>
        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0")]
        public double ZBiasOffset { get => (double)this["ZBiasOffset"]; set => this["ZBiasOffset"] = value; }
    }
}
