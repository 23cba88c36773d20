namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class PlacePointsOnLineVertices : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use PlacePointsOnLineVertices are pointed to the LineToPoint step instead.
        /// </summary>
        public PlacePointsOnLineVertices() : base("PlacePointsOnLineVertices", "LineToPoint")
        {
        }
    }
}
