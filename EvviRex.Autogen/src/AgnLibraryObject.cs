/*
 * Holds one library object as a GUID plus Position, Direction and Offset, keeping only X and Y in
 * text; AgnEncoderX groups these by GUID into A2GE entries under AGN2.
 */
using System;
using System.IO;
using EvviRex.Geometry;

namespace EvviRex.Autogen
{
	public class AgnLibraryObject : AgnObject
	{
		public Vector3D Position { get; set; }
		public Vector3D Direction { get; set; }
		public Vector3D Offset { get; set; }

		public override string ToString()
		{
			using (StringWriter sw = new StringWriter()) {
				sw.Write("AgnLibraryObject {{{0}}} {1} {2} {3} {4} {5} {6}", GUID, Position.X, Position.Y, Direction.X, Direction.Y, Offset.X, Offset.Y);

				return sw.ToString();
			}
		}

		/// <summary>
		/// Returns a new object and leaves this one untouched, so any instance can act as the
		/// parser.
		/// </summary>
		public override AgnObject Parse(string[] elem)
		{
			var ret = new AgnLibraryObject();

			ret.GUID = new Guid(elem[1]);
			ret.Position = new Vector3D(Convert.ToDouble(elem[2]), Convert.ToDouble(elem[3]), 0);
			ret.Direction = new Vector3D(Convert.ToDouble(elem[4]), Convert.ToDouble(elem[5]), 0);
			ret.Offset = new Vector3D(Convert.ToDouble(elem[6]), Convert.ToDouble(elem[7]), 0);

			return ret;
		}
	}
}
