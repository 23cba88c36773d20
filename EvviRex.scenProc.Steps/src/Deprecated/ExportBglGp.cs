namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class ExportBglGp : DeprecatedStep
    {
        /// <summary>
        /// The replacement name "None" is passed, which marks this step as having no successor.
        /// </summary>
        public ExportBglGp() : base("ExportBGLGP", "None")
        {
        }
    }
}
