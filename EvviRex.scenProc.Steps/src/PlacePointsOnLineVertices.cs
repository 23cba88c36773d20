/*
 * Deprecated step PlacePointsOnLineVertices that does nothing when run, with LineToPoint named as
 * its replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class PlacePointsOnLineVertices : DeprecatedStep
    {
        public PlacePointsOnLineVertices() : base("PlacePointsOnLineVertices", "LineToPoint") { }
    }
}
