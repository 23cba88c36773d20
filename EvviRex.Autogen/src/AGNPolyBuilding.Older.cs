/*
 * An extruded polygon building: a GUID, a closed flag, an extrusion depth and an ordered vertex
 * list. Its text form can be read back by Parse, and the encoder writes the fields in the order
 * closed, depth, count, vertices.
 */
using EvviRex.Geometry;
using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.Autogen
{
    public class AGNPolyBuilding : AGNObject
    {
        public AGNPolyBuilding()
        {
            points = new List<Vector3d>();
            // New polygons are closed unless Parse or a caller sets otherwise.
            Closed = true;
        }
        public double ExtrusionDepth { get; set; }
        public bool Closed { get; set; }

        private readonly List<Vector3d> points;

        public void AddVertex(Vector3d pos)
        {
            points.Add(pos);
        }

        public int NumVertices => points.Count;

        /// <summary>
        /// Returns the live list, so changes made through it alter NumVertices and the encoded
        /// polygon.
        /// </summary>
        public List<Vector3d> Vertices => points;

        public override string ToString()
        {
            using (var tw = new StringWriter())
            {
                // The bool prints as True or False, which Convert.ToBoolean in Parse accepts back.
                tw.Write("AGNPolyBuilding {{{0}}} {1} {2} ", GUID, Closed, ExtrusionDepth);
                foreach (var point in points)
                {
                    tw.Write("{0} {1} ", point.x, point.y);
                }
                return tw.ToString();
            }
        }

        public override AGNObject Parse(string[] elem)
        {
            var pb = new AGNPolyBuilding
            {
                GUID = new Guid(elem[1]),
                Closed = Convert.ToBoolean(elem[2]),
                ExtrusionDepth = Convert.ToDouble(elem[3])
            };
            // Vertices come as x y pairs starting at token 4. An odd number of coordinate tokens
            // makes elem[pos + 1] out of range and throws.
            for (var pos = 4; pos < elem.Length; pos += 2)
            {
                pb.AddVertex(new Vector3d(Convert.ToDouble(elem[pos]), Convert.ToDouble(elem[pos + 1]), 0));
            }
            return pb;
        }
    }
}
