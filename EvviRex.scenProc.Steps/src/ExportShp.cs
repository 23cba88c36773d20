/*
 * Deprecated step ExportSHP that does nothing when run, with ExportOGR named as its replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class ExportShp : DeprecatedStep
    {
        public ExportShp() : base("ExportSHP", "ExportOGR") { }
    }
}
