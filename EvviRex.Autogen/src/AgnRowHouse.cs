/*
 * Holds a row house's Position, Direction and Offset X/Y values for the ROWH section; unlike the
 * other AGN objects, its text form has no GUID.
 */
using System.IO;
using EvviRex.Geometry;

namespace EvviRex.Autogen
{
	public class AgnRowHouse : AgnObject
	{
		public Vector3D Position { get; set; }
		public Vector3D Direction { get; set; }
		public Vector3D Offset { get; set; }

		public override string ToString()
		{
			using (StringWriter sw = new StringWriter()) {
				sw.Write("AgnRowHouse {0} {1} {2} {3} {4} {5}", Position.X, Position.Y, Direction.X, Direction.Y, Offset.X, Offset.Y);

				return sw.ToString();
			}
		}

		public override AgnObject Parse(string[] elem)
		{
			var ret = new AgnRowHouse();

			// Values start at index 1 and GUID is never set, so every parsed row house keeps
			// Guid.Empty and falls into one SplitByGUID group.
			ret.Position = new Vector3D(System.Convert.ToDouble(elem[1]), System.Convert.ToDouble(elem[2]), 0);
			ret.Direction = new Vector3D(System.Convert.ToDouble(elem[3]), System.Convert.ToDouble(elem[4]), 0);
			ret.Offset = new Vector3D(System.Convert.ToDouble(elem[5]), System.Convert.ToDouble(elem[6]), 0);

			return ret;
		}
	}
}
