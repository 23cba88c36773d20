/*
 * Recentres an object. When the scenery places it, vertices are re-expressed around the bounding
 * box centre and the placement moves to that point's latitude and longitude. Otherwise the model
 * is shifted so the box centre lies at X = Y = 0. Positions are turned into WGS84 coordinates with
 * a flat-earth conversion, then back into flat or geocentric local coordinates according to
 * RoundEarth. The public Move methods act on the scenery and object stored by the constructor or
 * by Perform.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using System.ComponentModel;

namespace EvviRex.Object.Processor
{
	public class RefPointMover : BatchOperator
	{
		private Scenery _currentScenery;
		private ObjectModel _currentObject;

		public RefPointMover(Scenery scen = null, ObjectModel obj = null)
			: base("Center object", false)
		{
			if (scen != null)
				this._currentScenery = scen;
			if (obj != null)
				this._currentObject = obj;
		}

		[Description("If true round earth output (FSX style) is created, else flat earth is used (FS2004 style).")]
		[Browsable(true)]
		public bool RoundEarth { get; set; }

		public override void Perform(ObjectModel objectModel, Scenery scenery)
		{
			this._currentScenery = scenery;
			this._currentObject = objectModel;

			if (scenery.ContainsPlacement(objectModel.Guid))
			{
				// Only the first placement is used.
				var placement = scenery.GetPlacementList(objectModel.Guid)[0];
				var latlon = new Vector3D(placement.Longitude, placement.Latitude, 0);
				this.MoveAndCenter(latlon, RoundEarth);
			}
			else
			{
				BoundingBox objectBox = objectModel.GetBoundingBox(0, false);
				// Only X and Y are shifted; Z is kept.
				objectModel.Move(-objectBox.Center.X, -objectBox.Center.Y, 0);
			}
		}

		private static Vector3D LocalToLatLong(Vector3D local, Vector3D origin)
		{
			var coordinateConverter = new Coordinates.CoordinateConverter();
			Vector3D latLon = coordinateConverter.FlatEarthXYZtoLatLongWGS84(local, origin);
			return latLon;
		}

		public void MoveAndCenter(Vector3D fromLatLong, bool roundEarth = false)
		{
			// The box centre is taken as a local point at the placement's height and converted to
			// the new reference latitude and longitude.
			Vector3D localOrigin = this._currentObject.GetBoundingBox(0, false).Center;
			localOrigin.Z = fromLatLong.Z;

			Vector3D toLatLong = LocalToLatLong(localOrigin, fromLatLong);
			Move(fromLatLong, toLatLong, roundEarth);
		}

		public void Move(Vector3D fromLatLong, bool roundEarth = false)
		{
			// A copy of the same point serves as both the old and the new reference.
			Vector3D toLatLong = fromLatLong.Clone();
			Move(fromLatLong, toLatLong, roundEarth);
		}

		public void Move(double x, double y, double z)
		{
			// The scenery must be set before this is called. The placement shifts by the same
			// local offset as the geometry.
			if (_currentScenery.ContainsPlacement(_currentObject.Guid))
			{
				var placement = _currentScenery.GetPlacementList(_currentObject.Guid)[0];
				Vector3D orig = new Vector3D(placement.Longitude, placement.Latitude, 0);
				Vector3D offset = new Coordinates.CoordinateConverter().FlatEarthXYZtoLatLongWGS84(new Vector3D(x, y, z), orig);
				placement.Latitude = offset.Y;
				placement.Longitude = offset.X;
			}
			_currentObject.Move(x, y, z);
		}
		
		/// <summary>
		/// The placement is updated first. Then each vertex of every part, across all LODs, goes
		/// from local to lat/long around the old reference and back to local around the new one.
		/// </summary>
		private void Move(Vector3D fromLatLong, Vector3D toLatLong, bool roundEarth)
		{
			if (_currentScenery.ContainsPlacement(_currentObject.Guid))
			{
				var placement = _currentScenery.GetPlacementList(_currentObject.Guid)[0];
				placement.Latitude = toLatLong.Y;
				placement.Longitude = toLatLong.X;
			}

			var converter = new Coordinates.CoordinateConverter();
			foreach (ModelPart part in _currentObject.ModelPartList)
			{
				int vertexCount = part.NumberOfVertices;
				for (uint a = 0; a < vertexCount; a++)
				{
					Vector3D v = LocalToLatLong(part.GetPosition(a), fromLatLong);
					Vector3D newPos = roundEarth
						? converter.LatLongWGS84toRelativeGeoCentricXYZ(v, toLatLong)
						: converter.LatLongWGS84toFlatEarthXYZ(v, toLatLong);
					part.UpdatePosition(a, newPos);
				}
			}
		}
	}
}
