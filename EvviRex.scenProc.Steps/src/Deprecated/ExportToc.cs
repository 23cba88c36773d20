namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class ExportToc : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use ExportTOC are pointed to ExportTSC instead.
        /// </summary>
        public ExportToc() : base("ExportTOC", "ExportTSC")
        {
        }
    }
}
