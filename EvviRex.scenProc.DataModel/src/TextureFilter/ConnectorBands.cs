namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// Band count a connector accepts or produces.
    /// </summary>
    public enum ConnectorBands
    {
        /// <summary>
        /// connector for any band count
        /// </summary>
        Any,
        /// <summary>
        /// connector for one band layers
        /// </summary>
        One
    }
}
