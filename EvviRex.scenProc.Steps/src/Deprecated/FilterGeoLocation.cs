namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class FilterGeoLocation : DeprecatedStep
    {
        /// <summary>
        /// The replacement name "None" is passed, which marks FilterGeoLocation as having no
        /// successor step.
        /// </summary>
        public FilterGeoLocation() : base("FilterGeoLocation", "None")
        {
        }
    }
}
