/*
 * Deprecated step ExportImage that does nothing when run, with ExportGDAL named as its
 * replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class ExportImage : DeprecatedStep
    {
        public ExportImage() : base("ExportImage", "ExportGDAL") { }
    }
}
