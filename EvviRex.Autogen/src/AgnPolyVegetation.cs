/*
 * Holds a vegetation polygon as a GUID and an ordered list of X/Y vertices; AgnEncoderX groups
 * polygons by GUID into PRDE entries, writing NumVertices before the vertex pairs.
 */
using System.Collections.Generic;
using System.IO;
using EvviRex.Geometry;

namespace EvviRex.Autogen
{
	public class AgnPolyVegetation : AgnObject
	{
		#region Instance Variables

		readonly List<Vector3D> points;

		#endregion

		#region Public Management Methods

		public AgnPolyVegetation()
		{
			points = new List<Vector3D>();
		}

		#endregion

		#region Public Access

		public void AddVertex(Vector3D pos)
		{
			points.Add(pos);
		}

		public int NumVertices {
			get {
				return points.Count;
			}
		}

		/// <summary>
		/// Returns the internal list, not a copy, so edits through it change NumVertices.
		/// </summary>
		public List<Vector3D> Vertices {
			get {
				return points;
			}
		}

		#endregion

		#region Overriden Methods

		public override string ToString()
		{
			using (StringWriter sw = new StringWriter()) {
				sw.Write("AgnPolyVegetation {{{0}}} ", GUID);
				foreach (Vector3D pos in points) {
					sw.Write("{0} {1} ", pos.X, pos.Y);
				}

				return sw.ToString();
			}
		}

		public override AgnObject Parse(string[] elem)
		{
			AgnPolyVegetation ret = new AgnPolyVegetation();

			ret.GUID = new System.Guid(elem[1]);

			// Vertex pairs start at index 2, e.g. six elements give two vertices, each with Z set
			// to 0.
			for (int i = 2; i < elem.Length; i += 2) {
				ret.AddVertex(new Vector3D(System.Convert.ToDouble(elem[i]), System.Convert.ToDouble(elem[i + 1]), 0));
			}

			return ret;
		}

		#endregion
	}
}
