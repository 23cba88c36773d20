/*
 * A library object placement (position, direction and offset) written to and read from one line of
 * the tile text format.
 */
using EvviRex.Geometry;
using System;
using System.IO;

namespace EvviRex.Autogen
{
    public class AGNLibraryObject : AGNObject
    {
        public Vector3d Position { get; set; }
        public Vector3d Direction { get; set; }
        public Vector3d Offset { get; set; }
        public override string ToString()
        {
            using (var tw = new StringWriter())
            {
                // The literal braces around the GUID match what the Guid constructor in Parse
                // reads back.
                tw.Write("AGNLibraryObject {{{0}}} {1} {2} {3} {4} {5} {6}",
                    GUID, Position.x, Position.y, Direction.x, Direction.y, Offset.x, Offset.y);
                return tw.ToString();
            }
        }

        public override AGNObject Parse(string[] elem)
        {
            // Returns a new object rather than filling this one. Eight tokens are needed with the
            // type name first, and z is always 0.
            var lo = new AGNLibraryObject()
            {
                GUID = new Guid(elem[1]),
                Position = new Vector3d(Convert.ToDouble(elem[2]), Convert.ToDouble(elem[3]), 0),
                Direction = new Vector3d(Convert.ToDouble(elem[4]), Convert.ToDouble(elem[5]), 0),
                Offset = new Vector3d(Convert.ToDouble(elem[6]), Convert.ToDouble(elem[7]), 0)
            };
            return lo;
        }
    }
}
