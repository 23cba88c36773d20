/*
 * Re-centres an object on its bounding box and moves its scenery placement to match. When a
 * placement exists, the box centre is converted to latitude/longitude, through a PROJ projection
 * or flat-earth maths, and becomes the new placement. Every vertex is then converted to
 * latitude/longitude around the old reference and back to coordinates around the new one, in the
 * FSX geocentric or FS2004 flat-earth frame. Without a placement, the object is just shifted so
 * its box centre sits at x = 0, y = 0. The non-serialized fields hold per-run state that Perform
 * or the two-argument constructor must set before any Move call.
 */
using EvviRex.Coordinates;
using EvviRex.ObjectModel3D;
using ProjApi;
using System;
namespace EvviRex.ObjectEditor
{
    [Serializable()]
    public class RefPointMover : BatchOperator
    {
        /// <summary>
        /// Single-element scratch buffers for pj_transform, which converts the point in place; only
        /// index 0 is used.
        /// </summary>
        [NonSerialized]
        double[] x = new double[2];
        [NonSerialized]
        double[] y = new double[2];

        [NonSerialized]
        private Scenery currentScenery;
        [NonSerialized]
        private ObjectModel currentObject;

        /// <summary>
        /// PROJ handles for the Projection string and for WGS84 lat/long, created by
        /// InitProjections only when Projected is true.
        /// </summary>
        [NonSerialized]
        private IntPtr prjSRC;
        [NonSerialized]
        private IntPtr prjWGS;
        /// <summary>
        /// The local zero position expressed in the source projection, added to local coordinates
        /// when LocalOrigin is set.
        /// </summary>
        [NonSerialized]
        private Vector3d projectedOrigin;

        public override string ToString()
        {
            return "Center object";
        }


        public void Register()
        {
        }

        public bool AllowMultipleInstances()
        {
            return false;
        }


        public void Perform(ObjectModel obj, Scenery scen)
        {
            currentScenery = scen;
            currentObject = obj;

            if (scen.ContainsPlacement(obj.GUID))
            {
                // Only the first placement of the object is used; the reference point holds
                // longitude as x and latitude as y.
                ObjectPlacement placement = scen.GetPlacementList(obj.GUID)[0];
                Vector3d refpoint = new Vector3d(placement.Longitude, placement.Latitude, 0);
                // The projection handles must exist before MoveAndCenter, because LocalToLatLong
                // uses them when Projected is true.
                if (Projected)
                {
                    InitProjections();
                }
               
            
                MoveAndCenter(refpoint, FSX);
            }
            else
            {
                BoundingBox bbox = obj.GetBoundingBox(false);
                // Zero is passed for z, so only the horizontal position is centred.
                obj.Move(-bbox.Center.x, -bbox.Center.y, 0);
            }

        }

        private void InitProjections()
        {
            prjSRC = Proj.pj_init_plus(Projection);
            // PROJ lat/long works in radians, hence the degree conversions here and in
            // LocalToLatLong.
            prjWGS = Proj.pj_init_plus("+proj=latlong +ellps=WGS84 +datum=WGS84 +no_defs");
            if (LocalOrigin)
            {
                // Degrees to radians: a zero longitude of 5 becomes about 0.0873. The transformed
                // point overwrites x[0] and y[0] and becomes projectedOrigin.
                x[0] = ZeroLongitude * Math.PI / 180;
                y[0] = ZeroLatitude * Math.PI / 180;
                Proj.pj_transform(prjWGS, prjSRC, 1, 1, x, y, null);
                projectedOrigin = new Vector3d(x[0], y[0], 0);
            }
        }

        /// <summary>
        /// If true FSX output is created, else FS2004
        /// </summary>
        [System.ComponentModel.Description("If true FSX output is created, else FS2004")]
        [System.ComponentModel.Browsable(true)]
        public bool FSX { set; get; }

        /// <summary>
        /// If true given projection is used, else FS2004 flat earth is assumed
        /// </summary>
        [System.ComponentModel.Description("If true given projection is used, else FS2004 flat earth is assumed")]
        [System.ComponentModel.Browsable(true)]
        public bool Projected { set; get; }

        /// <summary>
        /// Projection used by object, given as proj4 string
        /// </summary>
        [System.ComponentModel.Description("Projection used by object, given as proj4 string")]
        [System.ComponentModel.Browsable(true)]
        public string Projection { set; get; }

        /// <summary>
        /// If true projection uses local zero position as specified
        /// </summary>
        [System.ComponentModel.Description("If true projection uses local zero position as specified")]
        [System.ComponentModel.Browsable(true)]
        public bool LocalOrigin { set; get; }

        /// <summary>
        /// Latitude of local zero position
        /// </summary>
        [System.ComponentModel.Description("Latitude of local zero position")]
        [System.ComponentModel.Browsable(true)]
        public double ZeroLatitude { set; get; }

        /// <summary>
        /// Longitude of local zero position
        /// </summary>
        [System.ComponentModel.Description("Longitude of local zero position")]
        [System.ComponentModel.Browsable(true)]
        public double ZeroLongitude { set; get; }


        public RefPointMover()
        {

        }

        public RefPointMover(Scenery scen, ObjectModel obj)
        {
            currentScenery = scen;
            currentObject = obj;
        }

        private Vector3d LocalToLatLong(Vector3d local, Vector3d origin)
        {
            // When projected, the point is shifted by the projected local origin if one is set,
            // transformed into WGS84 and converted from radians back to degrees, keeping z;
            // otherwise it is treated as a flat-earth offset from origin.
            if (Projected)
            {
                if (LocalOrigin)
                {
                    local += projectedOrigin;
                }
                x[0] = local.x;
                y[0] = local.y;
                Proj.pj_transform(prjSRC, prjWGS, 1,1,x,y, null);
                return new Vector3d(x[0] * 180 / Math.PI, y[0] * 180 / Math.PI, local.z);
            }
            else
            {
                CoordinateConverter conv = new CoordinateConverter();
                return conv.FlatEarthXYZtoLatLongWGS84(local, origin);
            }
        }

        public void MoveAndCenter(Vector3d fromLatLong, bool FSX)
        {
            // The bounding box centre, at the reference height, becomes the new reference point in
            // latitude/longitude.
            Vector3d local = currentObject.GetBoundingBox(false).Center;
            local.z = fromLatLong.z;
            var toLatLong = LocalToLatLong(local, fromLatLong);
            // Vertices are still relative to fromLatLong, so both points are passed and each
            // vertex is re-expressed around the new one.
            Move(fromLatLong, toLatLong, FSX);
        }

        public void Move(Vector3d fromLatLong, bool FSX)
        {
            // Source and target are the same point, so the reference stays put while the vertices
            // are re-expressed in the frame chosen by FSX.
            Vector3d toLatLong = fromLatLong.Clone();
            Move(fromLatLong, toLatLong, FSX);
        }

        public void Move(double x, double y, double z)
        {

            // The placement is shifted by the flat-earth lat/long of the offset from its current
            // reference, and the geometry is then moved by the same offset.
            if (currentScenery.ContainsPlacement(currentObject.GUID))
            {
                ObjectPlacement placement = currentScenery.GetPlacementList(currentObject.GUID)[0];
                Vector3d refpoint = new Vector3d(placement.Longitude, placement.Latitude, 0);
                Vector3d newref = new CoordinateConverter().FlatEarthXYZtoLatLongWGS84(new Vector3d(x, y, z), refpoint);
                placement.Latitude = newref.y;
                placement.Longitude = newref.x;
            }

            currentObject.Move(x,y,z);

        }

        private void Move(Vector3d fromLatLong, Vector3d toLatLong, Boolean FSX)
        {
            // The placement moves first; the vertex conversion below does not read it, since it
            // uses fromLatLong and toLatLong directly.
            if (currentScenery.ContainsPlacement(currentObject.GUID))
            {
                ObjectPlacement placement = currentScenery.GetPlacementList(currentObject.GUID)[0];
                placement.Latitude = toLatLong.y;
                placement.Longitude = toLatLong.x;
            }

            CoordinateConverter conv = new CoordinateConverter();
            foreach (ModelPart mp in currentObject.ModelPartList)
            {
                int count = mp.NumberOfVertices;
                // Each vertex goes from local coordinates to latitude/longitude around the old
                // reference, then to coordinates around the new one; despite its name, v_local
                // holds latitude/longitude.
                for (uint i = 0; i < count; i++)
                {
                    Vector3d v = mp.GetPosition(i);
                    Vector3d v_local = LocalToLatLong(v, fromLatLong);

                    Vector3d v_new;
                    if (FSX)
                    {
                        v_new = conv.LatLongWGS84toRelativeGeoCentricXYZ(v_local, toLatLong);
                    }
                    else
                    {
                        v_new =  conv.LatLongWGS84toFlatEarthXYZ(v_local, toLatLong);
                    }

                    mp.UpdatePosition(i, v_new);
                }
            }
        }
    }
}
