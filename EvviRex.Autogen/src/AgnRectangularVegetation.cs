/*
 * Holds a vegetation rectangle as a GUID with Position and Offset; AgnEncoderX sends rectangles
 * with an empty GUID to VGRD/VGRO and the rest, grouped by GUID, to VGRE entries.
 */
using System;
using System.IO;
using EvviRex.Geometry;

namespace EvviRex.Autogen
{
	public class AgnRectangularVegetation : AgnObject
	{
		public Vector3D Position { get; set; }
		public Vector3D Offset { get; set; }

		public override string ToString()
		{
			using (StringWriter sw = new StringWriter()) {
				sw.Write("AgnRectangularVegetation {{{0}}} {1} {2} {3} {4}", GUID, Position.X, Position.Y, Offset.X, Offset.Y);

				return sw.ToString();
			}
		}

		public override AgnObject Parse(string[] elem)
		{
			var ret = new AgnRectangularVegetation();

			// Element 0 is skipped; Z is always 0.
			ret.GUID = new Guid(elem[1]);
			ret.Position = new Vector3D(Convert.ToDouble(elem[2]), Convert.ToDouble(elem[3]), 0);
			ret.Offset = new Vector3D(Convert.ToDouble(elem[4]), Convert.ToDouble(elem[5]), 0);

			return ret;
		}
	}
}
