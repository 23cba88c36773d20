namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    internal class ImportEmptyRaster : DeprecatedStep
    {
        /// <summary>
        /// The replacement name "None" is passed, which marks ImportEmptyRaster as having no
        /// successor step.
        /// </summary>
        public ImportEmptyRaster() : base("ImportEmptyRaster", "None")
        {
        }
    }
}
