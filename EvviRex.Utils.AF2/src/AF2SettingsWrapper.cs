namespace EvviRex.Utils.AF2
{
    /// <summary>
    /// Static pass-through so other parts can reach the internal AF2 settings.
    /// </summary>
    public static class AF2SettingsWrapper
    {
        public static void Save()
        {
            AF2Settings.Default.Save();
        }

        public static string AF2Path
        {
            get
            {
                return AF2Settings.Default.AF2Path;
            }
            set
            {
                AF2Settings.Default.AF2Path = value;
            }
        }
    }
}
