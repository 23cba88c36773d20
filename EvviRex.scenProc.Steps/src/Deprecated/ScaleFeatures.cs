namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class ScaleFeatures : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use ScaleFeatures are pointed to the CalibrateFeatures step instead.
        /// </summary>
        public ScaleFeatures() : base("ScaleFeatures", "CalibrateFeatures")
        {
        }
    }
}
