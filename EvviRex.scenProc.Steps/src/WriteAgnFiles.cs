/*
 * Deprecated step WriteAGNFiles that does nothing when run, with ExportAGN named as its
 * replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class WriteAgnFiles : DeprecatedStep
    {
        public WriteAgnFiles() : base("WriteAGNFiles", "ExportAGN") { }
    }
}
