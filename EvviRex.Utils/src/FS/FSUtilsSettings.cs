using System.Configuration;

namespace EvviRex.Utils.FS
{
    /// <summary>
    /// Read-only view, for ModelDef, of the ModelDef and MakeMdlParts paths that EvviRex.Utils.FS's settings class
    /// of the same full name stores (user settings are filed under the class's full name). Each
    /// Default is a fresh read, so paths saved from the options dialog count at once.
    /// </summary>
    internal sealed class FSUtilsSettings : ApplicationSettingsBase
    {
        public static FSUtilsSettings Default => new FSUtilsSettings();

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ModelDefPath => (string)this["ModelDefPath"];

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MakeMdlPartsPath => (string)this["MakeMdlPartsPath"];
    }
}
