namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class ExportGdalCombined : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use ExportGDALCombined are pointed to the MergeRasterFeatures step instead.
        /// </summary>
        public ExportGdalCombined() : base("ExportGDALCombined", "MergeRasterFeatures")
        {
        }
    }
}
