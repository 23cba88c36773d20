namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class ImportShp : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use ImportSHP are pointed to ImportOGR instead.
        /// </summary>
        public ImportShp() : base("ImportSHP", "ImportOGR")
        {
        }
    }
}
