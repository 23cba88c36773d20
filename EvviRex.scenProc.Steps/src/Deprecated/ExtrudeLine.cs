namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    internal class ExtrudeLine : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use ExtrudeLine are pointed to LineToPolygon instead.
        /// </summary>
        public ExtrudeLine() : base("ExtrudeLine", "LineToPolygon")
        {
        }
    }
}
