namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class ExportImage : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use ExportImage are pointed to ExportGDAL instead.
        /// </summary>
        public ExportImage() : base("ExportImage", "ExportGDAL")
        {
        }
    }
}
