/*
 * Deprecated step ExportTOC that does nothing when run, with ExportTSC named as its replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class ExportToc : DeprecatedStep
    {
        public ExportToc() : base("ExportTOC", "ExportTSC") { }
    }
}
