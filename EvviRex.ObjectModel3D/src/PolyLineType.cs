namespace EvviRex.ObjectModel3D
{
    using System;

    /// <summary>
    /// Type of the polyline
    /// </summary>
    public enum PolyLineType
    {
        /// <summary>
        /// PolyLine is open or unclosed
        /// </summary>
        Open,
        /// <summary>
        /// PolyLine is closed
        /// </summary>
        Closed
    }
}
