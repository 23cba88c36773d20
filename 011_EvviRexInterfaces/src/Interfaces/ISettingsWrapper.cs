namespace EvviRex.Interfaces.Interfaces
{
    public interface ISettingsWrapper
    {
        /// <summary>
        /// This is a static abstract member, so each implementing type supplies its own static
        /// Reset.
        /// </summary>
        abstract static void Reset();
    }
}
