namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Uses the default implementation for deprecated steps
    /// </summary>
    public class PlacePointsAlongLine : DeprecatedStep
    {
        /// <summary>
        /// Scripts that use PlacePointsAlongLine are pointed to the LineToPoint step instead.
        /// </summary>
        public PlacePointsAlongLine() : base("PlacePointsAlongLine", "LineToPoint")
        {
        }
    }
}
