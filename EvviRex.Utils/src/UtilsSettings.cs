using System.Configuration;

namespace EvviRex.Utils
{
    /// <summary>
    /// User settings of this library: the crash reporter's e-mail address, the window places
    /// FormMemory remembers ("name;x;y;width;height;maximized;scale|...") and the redistributable check switch.
    /// </summary>
    public sealed class UtilsSettings : SavedSettingsBase
    {
        public static UtilsSettings Default { get; } = (UtilsSettings)Synchronized(new UtilsSettings());

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string EmailAddress
        {
            get => (string)this["EmailAddress"];
            set => this["EmailAddress"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FormState
        {
            get => (string)this["FormState"];
            set => this["FormState"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DisableRedistributableCheck
        {
            get => (bool)this["DisableRedistributableCheck"];
            set => this["DisableRedistributableCheck"] = value;
        }
    }
}
