/*
 * Stores points as integers quantized to 0..65535 on separate planes, each with its own offset and
 * scale. Values go in either from real lon/lat/heading or as raw, optionally delta-coded integers.
 * They come back as raw values or decoded into coordinates and headings. Set scales and offsets
 * before using the real-valued AddPoint.
 */
using System;
using System.Collections.Generic;
using EvviRex.Geometry;
using EvviRex.Utils;
using static EvviRex.Utils.LimitAngle;

namespace EvviRex.Uilts.XPlane
{
    public class CoordinatePool
    {

        public int NumberOfPlanes { get; set; }

        public CoordinatePool(int numPlanes)
        {
            NumberOfPlanes = numPlanes;
            points = [];
            offsets = new double[numPlanes];
            scales = new double[numPlanes];
        }

        private readonly List<int[]> points;

        private readonly double[] offsets;

        private readonly double[] scales;

        public void AddPoint(double lon, double lat, double heading)
        {
            int[] point = new int[NumberOfPlanes];
            // Maps offset..offset+scale onto 0..65535. For example, offset 10, scale 1 and lon
            // 10.5 give 32767.5, which Convert.ToUInt16 rounds to even as 32768. Out-of-range
            // results throw.
            point[0] = Convert.ToUInt16(((lon - offsets[0]) / scales[0]) * 65535.0d);
            point[1] = Convert.ToUInt16(((lat - offsets[1]) / scales[1]) * 65535.0d);
            point[2] = Convert.ToUInt16(((heading.LimitAngle360() - offsets[2]) / scales[2]) * 65535.0d);
            points.Add(point);
        }

        /// <summary>
        /// A new row is appended only when index equals the count, so rows must be filled in order.
        /// </summary>
        public void AddPoint(int plane, int index, int val, bool difference)
        {
            if (points.Count == index)
                points.Add(new int[NumberOfPlanes]);

            // A delta adds to the previous row's value and wraps above 65535. For example, 65530 +
            // 10 gives 65540, which is stored as 4. At index 0 the value is stored as given.
            if (difference && index > 0)
            {
                points[index][plane] = points[index - 1][plane] + val;

                if (points[index][plane] > 65535)
                    points[index][plane] -= 65536;
            }
            else
            {
                points[index][plane] = val;
            }
        }

        public ushort GetPoint(int index, int plane) => Convert.ToUInt16(points[index][plane]);

        public void SetScaleAndOffset(int plane, double offset, double scale)
        {
            scales[plane] = scale;
            offsets[plane] = offset;
        }

        public float GetScale(int plane) => Convert.ToSingle(scales[plane]);

        public float GetOffset(int plane) => Convert.ToSingle(offsets[plane]);

        public Coordinate GetCoordinate(int index)
        {

            // Inverts the quantization in AddPoint, so 32768 with offset 10 and scale 1 decodes to
            // about 10.5000076.
            return new Coordinate()
            {
                Longitude = (points[index][0] * scales[0] / 65535.0d) + offsets[0],
                Latitude = (points[index][1] * scales[1] / 65535.0d) + offsets[1]
            };
        }

        public double GetHeading(int index) => (points[index][2] * scales[2] / 65535.0d) + offsets[2];
    }
}
