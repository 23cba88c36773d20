namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    internal class CreateAgnLibObj : DeprecatedStep
    {
        /// <summary>
        /// The registered name is CreateAGNLibObj, and scripts using it are pointed to
        /// CreateAGNLibObject.
        /// </summary>
        public CreateAgnLibObj() : base("CreateAGNLibObj", "CreateAGNLibObject")
        {
        }
    }
}
