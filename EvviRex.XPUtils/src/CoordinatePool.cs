using System.Collections.Generic;
using EvviRex.Geometry;
using EvviRex.Utils;
using System;

namespace EvviRex.XPUtils
{
    /// <summary>
    /// CoordinatePool is specificly made for compressing a Polygon with three planes (Lon, Lat, Heading) but it can be made more customizable
    /// to improve reusability, but for now it's not really needed. It saves quite a lot of file size when using the standard IEEE Float format
    /// it almost halves the size but give a huge enough precision.
    /// </summary>
    public class CoordinatePool
    {
        /* list of int[3] coordinates */
        private readonly List<int[]> points;
        /* offsets and scales in the order of Lon, Lat, Heading */
        private readonly double[] offsets;
        private readonly double[] scales;

        /// <summary>
        /// Number of planes in the pool
        /// </summary>
        public int NumberOfPlanes { get; set; }

        /// <param name="numPlanes">Number of planes</param>
        public CoordinatePool(int numPlanes)
        {
            NumberOfPlanes = numPlanes;
            points = new List<int[]>();
            // Offsets and scales start at zero, so SetScaleAndOffset must run for every plane
            // before points are added.
            offsets = new double[numPlanes];
            scales = new double[numPlanes];
        }

        public void AddPoint(double lon, double lat, double heading)
        {
            // The three planes are indexed directly, so NumberOfPlanes must be at least 3.
            int[] arr = new int[NumberOfPlanes];

            // Convert.ToUInt16 rounds and throws OverflowException when a value falls outside the
            // offset to offset plus scale range, and scale 0 gives a non-finite result. For
            // example, offset 10 and scale 1 map lon 10.5 to 32768.
            arr[0] = Convert.ToUInt16(((lon - offsets[0]) / scales[0]) * (double)ushort.MaxValue);
            arr[1] = Convert.ToUInt16(((lat - offsets[1]) / scales[1]) * (double)ushort.MaxValue);
            arr[2] = Convert.ToUInt16(((heading.LimitAngle360() - offsets[2]) / scales[2]) * (double)ushort.MaxValue);

            points.Add(arr);
        }

        public void AddPoint(int plane, int index, int val, bool difference)
        {
            // A new point is only appended when index equals Count, so indices must arrive in
            // order with no gaps.
            if (points.Count == index)
            {
                points.Add(new int[NumberOfPlanes]);
            }

            // The first point of a run is always absolute; later ones add to the previous value.
            if (difference && index > 0)
            {
                points[index][plane] = points[index - 1][plane] + val;

                // The sum wraps modulo 65536; for example, 65000 + 1000 becomes 464.
                if (points[index][plane] > ushort.MaxValue)
                {
                    points[index][plane] -= (ushort.MaxValue + 1);
                }
            }
            else
            {
                points[index][plane] = val;
            }
        }

        public ushort GetPoint(int index, int plane)
        {
            return Convert.ToUInt16(points[index][plane]);
        }

        public void SetScaleAndOffset(int plane, double offset, double scale)
        {
            scales[plane] = scale;
            offsets[plane] = offset;
        }

        public float GetScale(int plane)
        {
            return Convert.ToSingle(scales[plane]);
        }

        public float GetOffset(int plane)
        {
            return Convert.ToSingle(offsets[plane]);
        }

        public Coordinate GetCoordinate(int index)
        {
            // Longitude and latitude reverse the scaling in AddPoint, so they round-trip to within
            // one step of scale / 65535.
            return new Coordinate
            {
                Longitude = points[index][0] * scales[0] / ushort.MaxValue + offsets[0],
                Latitude = points[index][1] * scales[1] / ushort.MaxValue + offsets[1]
            };
        }

        public double GetHeading(int index)
        {
            return points[index][2] * scales[2] / ushort.MaxValue + offsets[2];
        }
    }
}
