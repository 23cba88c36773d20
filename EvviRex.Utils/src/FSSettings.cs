/*
 * User-scoped simulator settings stored through SavedSettingsBase. Each property reads and writes
 * the settings indexer under its own name, and that key must match the property name for stored
 * values to be found.
 */
using System.Configuration;

namespace EvviRex.Utils
{
    /// <summary>
    /// Simulator folders and the preferred simulator for FSSetting and AutogenConfiguration.
    /// </summary>
    public sealed class FSSettings : SavedSettingsBase
    {
        /// <summary>
        /// Path settings read as an empty string until something has been saved.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FS2004Path
        {
            get => (string)this["FS2004Path"];
            set => this["FS2004Path"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FSXPath
        {
            get => (string)this["FSXPath"];
            set => this["FSXPath"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string P3DPath
        {
            get => (string)this["P3DPath"];
            set => this["P3DPath"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string P3Dv2Path
        {
            get => (string)this["P3Dv2Path"];
            set => this["P3Dv2Path"] = value;
        }

        /// <summary>
        /// The stored text is read back as an FSVersion, so the default string must name one of its
        /// members.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("FSX")]
        public FSVersion PreferredFSVersion
        {
            get => (FSVersion)this["PreferredFSVersion"];
            set => this["PreferredFSVersion"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ModelDefPath
        {
            get => (string)this["ModelDefPath"];
            set => this["ModelDefPath"] = value;
        }
    }
}
