/*
 * Deprecated step ImportKML that does nothing when run, with ImportOGR named as its replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class ImportKml : DeprecatedStep
    {
        public ImportKml() : base("ImportKML", "ImportOGR") { }
    }
}
