namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    internal class CopyAttributeIfInside : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use CopyAttributeIfInside are pointed to the AddAttributeIfInside step
        /// instead.
        /// </summary>
        public CopyAttributeIfInside() : base("CopyAttributeIfInside", "AddAttributeIfInside")
        {
        }
    }
}
