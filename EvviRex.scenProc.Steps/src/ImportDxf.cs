/*
 * Deprecated step ImportDXF that does nothing when run, with ImportOGR named as its replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class ImportDxf : DeprecatedStep
    {
        public ImportDxf() : base("ImportDXF", "ImportOGR") { }
    }
}
