namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class SubtractFeatures : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use SubtractFeatures are pointed to the BooleanFeatures step instead.
        /// </summary>
        public SubtractFeatures() : base("SubtractFeatures", "BooleanFeatures")
        {
        }
    }
}
