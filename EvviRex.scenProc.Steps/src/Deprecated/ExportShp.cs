namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class ExportShp : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use ExportSHP are pointed to ExportOGR instead.
        /// </summary>
        public ExportShp() : base("ExportSHP", "ExportOGR")
        {
        }
    }
}
