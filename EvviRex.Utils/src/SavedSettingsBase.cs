using System.Configuration;

namespace EvviRex.Utils
{
    /// <summary>
    /// Base of the suite's settings classes. Mono's Save writes an empty value for every setting that was never
    /// assigned (one still on its DefaultSettingValue), which loads back as "" or Color.Empty; assigning each
    /// setting to itself first keeps every value.
    /// </summary>
    public abstract class SavedSettingsBase : ApplicationSettingsBase
    {
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
            {
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }
    }
}
