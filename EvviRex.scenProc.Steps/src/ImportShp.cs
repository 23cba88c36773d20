/*
 * Deprecated step ImportSHP that does nothing when run, with ImportOGR named as its replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class ImportShp : DeprecatedStep
    {
        public ImportShp() : base("ImportSHP", "ImportOGR") { }
    }
}
