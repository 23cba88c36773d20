/*
 * A rectangular vegetation area given by a position and an offset. An empty GUID sends it to the
 * encoder's VGRD and VGRO sections; any other GUID sends it to VGRG.
 */
using EvviRex.Geometry;
using System;
using System.IO;

namespace EvviRex.Autogen
{
    public class AGNRectangularVegetation : AGNObject
    {
        public Vector3d Position { get; set; }
        public Vector3d Offset { get; set; }

        public override string ToString()
        {
            using (var tw = new StringWriter())
            {
                tw.Write("AGNRectangularVegetation {{{0}}} {1} {2} {3} {4}",
                    GUID, Position.x, Position.y, Offset.x, Offset.y);
                return tw.ToString();
            }
        }

        public override AGNObject Parse(string[] elem)
        {
            // Six tokens are needed; z is set to 0, and the GUID token may be the braced form that
            // ToString prints.
            var gb = new AGNRectangularVegetation()
            {
                GUID = new Guid(elem[1]),
                Position = new Vector3d(Convert.ToDouble(elem[2]), Convert.ToDouble(elem[3]), 0),
                Offset = new Vector3d(Convert.ToDouble(elem[4]), Convert.ToDouble(elem[5]), 0)
            };
            return gb;
        }
    }
}
