/*
 * A row house placement (position, direction and offset). Unlike the other objects, its text form
 * carries no GUID.
 */
using EvviRex.Geometry;
using System;
using System.IO;

namespace EvviRex.Autogen
{
    public class AGNRowHouse : AGNObject
    {
        public Vector3d Position { get; set; }
        public Vector3d Direction { get; set; }
        public Vector3d Offset { get; set; }

        public override string ToString()
        {
            using (var tw = new StringWriter())
            {
                // No GUID is written, which matches Parse reading the six numbers from token 1
                // onward.
                tw.Write("AGNRowHouse {0} {1} {2} {3} {4} {5}",
                    Position.x, Position.y, Direction.x, Direction.y, Offset.x, Offset.y);
                return tw.ToString();
            }
        }

        public override AGNObject Parse(string[] elem)
        {
            // GUID stays at Guid.Empty, so the encoder groups all parsed row houses together.
            var gb = new AGNRowHouse()
            {
                Position = new Vector3d(Convert.ToDouble(elem[1]), Convert.ToDouble(elem[2]), 0),
                Direction = new Vector3d(Convert.ToDouble(elem[3]), Convert.ToDouble(elem[4]), 0),
                Offset = new Vector3d(Convert.ToDouble(elem[5]), Convert.ToDouble(elem[6]), 0)
            };
            return gb;
        }
    }
}
