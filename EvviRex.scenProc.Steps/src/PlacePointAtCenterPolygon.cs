/*
 * Deprecated step PlacePointAtCenterPolygon that does nothing when run, with PolygonToPoint named
 * as its replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class PlacePointAtCenterPolygon : DeprecatedStep
    {
        public PlacePointAtCenterPolygon() : base("PlacePointAtCenterPolygon", "PolygonToPoint") { }
    }
}
