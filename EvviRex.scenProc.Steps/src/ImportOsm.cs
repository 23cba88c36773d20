/*
 * Deprecated step ImportOSM that does nothing when run, with ImportOGR named as its replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class ImportOsm : DeprecatedStep
    {
        public ImportOsm() : base("ImportOSM", "ImportOGR") { }
    }
}
