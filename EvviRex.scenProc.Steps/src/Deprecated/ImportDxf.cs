namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class ImportDxf : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use ImportDXF are pointed to ImportOGR instead.
        /// </summary>
        public ImportDxf() : base("ImportDXF", "ImportOGR")
        {
        }
    }
}
