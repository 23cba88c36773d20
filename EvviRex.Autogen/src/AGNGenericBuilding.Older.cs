/*
 * A generic building placement (position, direction and offset in the plane) that converts to and
 * from one line of the tile text format.
 */
using EvviRex.Geometry;
using System;
using System.IO;

namespace EvviRex.Autogen
{
    public class AGNGenericBuilding : AGNObject
    {
        public Vector3d Position { get; set; }
        public Vector3d Direction { get; set; }
        public Vector3d Offset { get; set; }

        public override string ToString()
        {
            using (var tw = new StringWriter())
            {
                // Tripled braces print the GUID inside literal braces, a form the Guid constructor
                // in Parse accepts, so the line reads back.
                tw.Write("AGNGenericBuilding {{{0}}} {1} {2} {3} {4} {5} {6}",
                    GUID, Position.x, Position.y, Direction.x, Direction.y, Offset.x, Offset.y);
                return tw.ToString();
            }
        }

        public override AGNObject Parse(string[] elem)
        {
            // Token 0 is the type keyword. Eight tokens are needed, z is set to 0, and numbers are
            // parsed with the current culture.
            var gb = new AGNGenericBuilding()
            {
                GUID = new Guid(elem[1]),
                Position = new Vector3d(Convert.ToDouble(elem[2]), Convert.ToDouble(elem[3]), 0),
                Direction = new Vector3d(Convert.ToDouble(elem[4]), Convert.ToDouble(elem[5]), 0),
                Offset = new Vector3d(Convert.ToDouble(elem[6]), Convert.ToDouble(elem[7]), 0)
            };
            return gb;
        }
    }
}
