namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    internal class AssignUuid : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use AssignUuid are pointed to AddAttribute instead.
        /// </summary>
        public AssignUuid() : base("AssignUuid", "AddAttribute")
        {
        }
    }
}
