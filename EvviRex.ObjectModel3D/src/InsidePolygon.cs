namespace EvviRex.ObjectModel3D
{
    /// <summary>
    /// Where is a point relative to the polygon
    /// </summary>
    public enum InsidePolygon
    {
        /// <summary>
        /// Point is inside the polygon
        /// </summary>
        Inside,
        /// <summary>
        /// Point is outside the polygon
        /// </summary>
        Outside,
        /// <summary>
        /// Point is on an edge or on a vertex with this polygon
        /// </summary>
        OnEdge
    }
}
