/*
 * Deprecated step ImportEmptyRaster that does nothing when run; its replacement is given as
 * "None".
 */
namespace EvviRex.scenProc.Steps
{
    class ImportEmptyRaster : DeprecatedStep
    {
        public ImportEmptyRaster() : base("ImportEmptyRaster", "None") { }
    }
}
