using EvviRex.Geometry;
using System;

namespace EvviRex.XPUtils
{
    /// <summary>
    /// XPTile is an utility function for converting lat/lon/alt to X-PLANE dsf tile format
    /// </summary>
    public static class XPTile
    {
        /// <param name="size">X-PLANE tile size in degrees</param>
        /// <param name="center">X-PLANE tile center in Worl Coordinates (LonLat)</param>
        /// <returns>X-PLANE tile name in the format of +Lat+Lon (for example +47+012) which can be used with the Tile class</returns>
        public static string GetTileName(Vector3D center, double size)
        {
            // The latitude is padded to 2 digits and the longitude to 3.
            return string.Format("{0}{1:00}{2}{3:000}",
               /* negative and positive Lat and Lon */
               center.Y >= 0 ? "+" : "-",
               Math.Abs(Convert.ToInt32(Math.Floor(center.Y / size) * size)),
               center.X >= 0 ? "+" : "-",
               Math.Abs(Convert.ToInt32(Math.Floor(center.X / size) * size)));
        }
    }
}
