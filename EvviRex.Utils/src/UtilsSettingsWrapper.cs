namespace EvviRex.Utils
{
    /// <summary>
    /// The library's settings as the options dialogs see them.
    /// </summary>
    public static class UtilsSettingsWrapper
    {
        public static bool DisableRedistributableCheck
        {
            get => UtilsSettings.Default.DisableRedistributableCheck;
            set => UtilsSettings.Default.DisableRedistributableCheck = value;
        }

        public static void Reset() => UtilsSettings.Default.Reset();

        public static void Save() => UtilsSettings.Default.Save();
    }
}
