namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class PlacePointsInPolygon : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use PlacePointsInPolygon are pointed to the PolygonToPoint step instead.
        /// </summary>
        public PlacePointsInPolygon() : base("PlacePointsInPolygon", "PolygonToPoint")
        {
        }
    }
}
