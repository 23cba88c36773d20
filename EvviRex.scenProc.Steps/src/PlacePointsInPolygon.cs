/*
 * Deprecated step PlacePointsInPolygon that does nothing when run, with PolygonToPoint named as
 * its replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class PlacePointsInPolygon : DeprecatedStep
    {
        public PlacePointsInPolygon() : base("PlacePointsInPolygon", "PolygonToPoint") { }
    }
}
