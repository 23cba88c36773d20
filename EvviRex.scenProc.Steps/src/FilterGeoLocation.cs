/*
 * Deprecated step FilterGeoLocation that does nothing when run; its replacement is given as
 * "None".
 */
namespace EvviRex.scenProc.Steps
{
    public class FilterGeoLocation : DeprecatedStep
    {
        public FilterGeoLocation() : base("FilterGeoLocation", "None") { }
    }
}
