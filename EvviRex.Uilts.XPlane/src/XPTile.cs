/*
 * Builds a signed tile name from a center, with latitude from Y and longitude from X.
 */
using System;
using EvviRex.Geometry;

namespace EvviRex.Uilts.XPlane
{
    public static class XPTile
    {

        public static string GetTileName(Vector3D center, double size)
        {
            const string format = "{0}{1:00}{2}{3:000}";
            // The sign comes from the center and the digits from the floored multiple of size. For
            // example, Y 47.6, X -122.3 and size 1 give "+47-123".
            object[] arr = [

                center.Y >= 0.0d ? "+" : "-",
                    Math.Abs(Convert.ToInt32(Math.Floor(center.Y / size) * size)),
                    center.X >= 0.0d ? "+" : "-",
                    Math.Abs(Convert.ToInt32(Math.Floor(center.X / size) * size))];
            return string.Format(format, arr);
        }
    }
}
