/*
 * A vegetation polygon: a GUID and an ordered list of vertices, written as one text line and
 * rebuilt by Parse.
 */
using EvviRex.Geometry;
using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.Autogen
{
    public class AGNPolyVegetation : AGNObject
    {
        public AGNPolyVegetation()
        {
            points = new List<Vector3d>();
        }

        private readonly List<Vector3d> points;

        public void AddVertex(Vector3d pos)
        {
            points.Add(pos);
        }

        public int NumVertices => points.Count;

        /// <summary>
        /// Live list: edits through it change the vertex count and coordinates that the encoder
        /// writes.
        /// </summary>
        public List<Vector3d> Vertices => points;

        public override string ToString()
        {
            using (var tw = new StringWriter())
            {
                tw.Write("AGNPolyVegetation {{{0}}} ", GUID);
                foreach (var point in points)
                {
                    tw.Write("{0} {1} ", point.x, point.y);
                }
                return tw.ToString();
            }
        }

        public override AGNObject Parse(string[] elem)
        {
            var pb = new AGNPolyVegetation
            {
                GUID = new Guid(elem[1])
            };
            // The x y pairs start at token 2. A line with only the GUID gives a polygon with zero
            // vertices, and an odd leftover token throws.
            for (var pos = 2; pos < elem.Length; pos += 2)
            {
                pb.AddVertex(new Vector3d(Convert.ToDouble(elem[pos]), Convert.ToDouble(elem[pos + 1]), 0));
            }
            return pb;
        }
    }
}
