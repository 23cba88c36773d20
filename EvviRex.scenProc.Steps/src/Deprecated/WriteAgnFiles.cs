namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class WriteAgnFiles : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use WriteAGNFiles are pointed to ExportAGN instead.
        /// </summary>
        public WriteAgnFiles() : base("WriteAGNFiles", "ExportAGN")
        {
        }
    }
}
