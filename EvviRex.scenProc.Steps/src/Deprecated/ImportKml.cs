namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class ImportKml : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use ImportKML are pointed to ImportOGR instead.
        /// </summary>
        public ImportKml() : base("ImportKML", "ImportOGR")
        {
        }
    }
}
