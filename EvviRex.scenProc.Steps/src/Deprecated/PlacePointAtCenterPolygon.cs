namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class PlacePointAtCenterPolygon : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use PlacePointAtCenterPolygon are pointed to the PolygonToPoint step
        /// instead.
        /// </summary>
        public PlacePointAtCenterPolygon() : base("PlacePointAtCenterPolygon", "PolygonToPoint")
        {
        }
    }
}
