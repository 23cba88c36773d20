/*
 * Typed accessors over the user-scoped settings store. Each reads or writes the base indexer under
 * a key equal to its property name and casts the stored object to the declared type. Default
 * values are strings that the settings provider converts to the property type when no stored value
 * exists. One synchronized instance, Default, is shared, and changes stay in memory until the
 * settings are saved.
 */
using System.Configuration;
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.ModelConverterX.UI
{
    /// <summary>
    /// User settings of the model converter: last files, folders, reader and positions, undo, and the
    /// material and texture tools' choices. LastReaderIndex is the zero-based index of the reader in
    /// the import filter list; MaximumUndoMemory is in megabytes.
    /// </summary>
    public sealed class ModelConverterXUISettings : EvviRex.Utils.SavedSettingsBase
    {
        /// <summary>
        /// Synchronized returns the base settings type, hence the cast. The property is initialized
        /// once per type, so every caller shares this instance.
        /// </summary>
        public static ModelConverterXUISettings Default { get; } = (ModelConverterXUISettings)Synchronized(new ModelConverterXUISettings());

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string BatchLastFile
        {
            // The key must equal the property name, because values are stored under the property
            // name. A mismatched key throws SettingsPropertyNotFoundException on access.
            get => (string)this["BatchLastFile"];
            set => this["BatchLastFile"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string BatchOutputFolder
        {
            get => (string)this["BatchOutputFolder"];
            set => this["BatchOutputFolder"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastFile
        {
            get => (string)this["LastFile"];
            set => this["LastFile"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastTextureFolder
        {
            get => (string)this["LastTextureFolder"];
            set => this["LastTextureFolder"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastWizardOutputFolder
        {
            get => (string)this["LastWizardOutputFolder"];
            set => this["LastWizardOutputFolder"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LocationList
        {
            get => (string)this["LocationList"];
            set => this["LocationList"] = value;
        }

        /// <summary>
        /// No default is given, so this reads null until a collection is assigned.
        /// </summary>
        [UserScopedSetting]
        public System.Collections.Specialized.StringCollection RecentlyUsedFiles
        {
            get => (System.Collections.Specialized.StringCollection)this["RecentlyUsedFiles"];
            set => this["RecentlyUsedFiles"] = value;
        }

        /// <summary>
        /// With latitude and longitude both defaulting to 0, MapForm centres its map at 0, 0 when
        /// no placement is active and nothing has been saved.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double LastLatitude
        {
            // The cast unboxes, so the stored object must be a double. The provider converts the
            // "0" default to double, so a fresh profile still reads 0.0.
            get => (double)this["LastLatitude"];
            set => this["LastLatitude"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double LastLongitude
        {
            get => (double)this["LastLongitude"];
            set => this["LastLongitude"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double LastAltitude
        {
            get => (double)this["LastAltitude"];
            set => this["LastAltitude"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double LastHeading
        {
            get => (double)this["LastHeading"];
            set => this["LastHeading"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int LastReaderIndex
        {
            get => (int)this["LastReaderIndex"];
            set => this["LastReaderIndex"] = value;
        }

        /// <summary>
        /// The default of 2048 megabytes is 2 GiB of undo memory.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("2048")]
        public int MaximumUndoMemory
        {
            get => (int)this["MaximumUndoMemory"];
            set => this["MaximumUndoMemory"] = value;
        }

        /// <summary>
        /// Width and height share the default 2048, so the DCM texture size starts square.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("2048")]
        public int DCMTextureWidth
        {
            get => (int)this["DCMTextureWidth"];
            set => this["DCMTextureWidth"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("2048")]
        public int DCMTextureHeight
        {
            get => (int)this["DCMTextureHeight"];
            set => this["DCMTextureHeight"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool EnableUndo
        {
            get => (bool)this["EnableUndo"];
            set => this["EnableUndo"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool CheckForUpdateAtStartUp
        {
            get => (bool)this["CheckForUpdateAtStartUp"];
            set => this["CheckForUpdateAtStartUp"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool CheckForUpdateUnstable
        {
            get => (bool)this["CheckForUpdateUnstable"];
            set => this["CheckForUpdateUnstable"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseLastTextureFolder
        {
            get => (bool)this["UseLastTextureFolder"];
            set => this["UseLastTextureFolder"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LastOverwriteExistingTextures
        {
            get => (bool)this["LastOverwriteExistingTextures"];
            set => this["LastOverwriteExistingTextures"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MaterialTemplateOverwriteExistingTextures
        {
            get => (bool)this["MaterialTemplateOverwriteExistingTextures"];
            set => this["MaterialTemplateOverwriteExistingTextures"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LastWriteMsfsTextureXml
        {
            get => (bool)this["LastWriteMsfsTextureXml"];
            set => this["LastWriteMsfsTextureXml"] = value;
        }

        /// <summary>
        /// Enum defaults are given by member name. The string must name a member of
        /// MaterialViewMode, AxisRotationOrder or TextureSizeType, otherwise converting the default
        /// fails.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("All")]
        public MaterialViewMode LastMaterialViewMode
        {
            get => (MaterialViewMode)this["LastMaterialViewMode"];
            set => this["LastMaterialViewMode"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("XYZ_Intrinsic")]
        public AxisRotationOrder LastRotationOrder
        {
            get => (AxisRotationOrder)this["LastRotationOrder"];
            set => this["LastRotationOrder"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("None")]
        public TextureSizeType LastTextureSizeMode
        {
            get => (TextureSizeType)this["LastTextureSizeMode"];
            set => this["LastTextureSizeMode"] = value;
        }
    }
}
