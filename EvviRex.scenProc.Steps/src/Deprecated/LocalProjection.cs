namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class LocalProjection : DeprecatedStep
    {
        /// <summary>
        /// The replacement name "None" is passed, which marks this step as having no successor.
        /// </summary>
        public LocalProjection() : base("LocalProjection", "None")
        {
        }
    }
}
