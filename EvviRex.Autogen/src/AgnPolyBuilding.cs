/*
 * Holds a building footprint as a GUID, a closed flag, an extrusion depth and an ordered list of
 * X/Y vertices; AgnEncoderX writes the flag as 1 or 0, then the depth, NumVertices and each vertex
 * pair into PBDE entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Geometry;

namespace EvviRex.Autogen
{
	public class AgnPolyBuilding : AgnObject
	{
		#region Instance Variables

		readonly List<Vector3D> points;

		#endregion

		#region Public Management Methods

		public AgnPolyBuilding()
		{
			points = new List<Vector3D>();

			// New footprints start closed unless Parse or a caller clears the flag.
			Closed = true;
		}

		#endregion

		#region Public Modifiers

		public double ExtrusionDepth { get; set; }
		public bool Closed { get; set; }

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
		/// Returns the internal list itself, so changes made through it also change NumVertices.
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
				sw.Write("AgnPolyBuilding {{{0}}} {1} {2} ", GUID, Closed, ExtrusionDepth);
				foreach (Vector3D pos in points) {
					sw.Write("{0} {1} ", pos.X, pos.Y);
				}

				return sw.ToString();
			}
		}

		public override AgnObject Parse(string[] elem)
		{
			AgnPolyBuilding ret = new AgnPolyBuilding();

			ret.GUID = new Guid(elem[1]);
			ret.Closed = Convert.ToBoolean(elem[2]);
			ret.ExtrusionDepth = Convert.ToDouble(elem[3]);

			// Vertices follow in X,Y pairs from index 4, e.g. ten elements give three vertices.
			for (int i = 4; i < elem.Length; i += 2) {
				ret.AddVertex(new Vector3D(Convert.ToDouble(elem[i]), Convert.ToDouble(elem[i + 1]), 0));
			}

			return ret;
		}

		#endregion
	}
}
