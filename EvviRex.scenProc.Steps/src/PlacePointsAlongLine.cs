/*
 * Deprecated step PlacePointsAlongLine that does nothing when run, with LineToPoint named as its
 * replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class PlacePointsAlongLine : DeprecatedStep
    {
        public PlacePointsAlongLine() : base("PlacePointsAlongLine", "LineToPoint") { }
    }
}
