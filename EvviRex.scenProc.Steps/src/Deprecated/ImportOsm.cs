namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class ImportOsm : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use ImportOSM are pointed to ImportOGR instead.
        /// </summary>
        public ImportOsm() : base("ImportOSM", "ImportOGR")
        {
        }
    }
}
