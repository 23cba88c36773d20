using System.Collections.Generic;
using EvviRex.Geometry;
using GeoAPI.Geometries;
using NetTopologySuite.Geometries;
using OSGeo.OGR;

namespace EvviRex.scenProc.DataModel
{
    /// <summary>
    /// NetTopology Suite helper class, encapsulates the conversion of OGR/GDAL geometry with to NetTopology geometry
    /// </summary>
    public static class NTSHelper
    {
        /// <summary>
        /// Converts an OGR polygon to a NetTopologySuite polygon
        /// </summary>
        /// <param name="polyGeom">The Geometry as OGR Geometry</param>
        /// <returns>A list of NTS polygons, may result in multiple polygons for complex input polygons</returns>
        public static List<Polygon> AsNTSPolygons(OSGeo.OGR.Geometry polyGeom)
        {
            List<Polygon> ret = new List<Polygon>();

            // Ring 0 is the outer shell and every further ring is a hole.
            LinearRing shell = GeometryToLinearRing(polyGeom.GetGeometryRef(0));
            LinearRing[] holes = new LinearRing[polyGeom.GetGeometryCount() - 1];
            for (int i = 0; i < holes.Length; ++i)
            {
                holes[i] = GeometryToLinearRing(polyGeom.GetGeometryRef(i + 1));
            }

            Polygon unejectedPolygon = new Polygon(shell, holes);

            if (unejectedPolygon.IsValid)
            {
                ret.Add(unejectedPolygon);
            }
            else
            {
                //Input polygon is self intersecting, Eject invalid part
                IGeometry geom = unejectedPolygon.Buffer(0);
                for (int i = 0; i < geom.NumGeometries; ++i)
                {
                    IGeometry g = geom.GetGeometryN(i);
                    if(g is Polygon)
                    {
                        ret.Add(g as Polygon);
                    }
                }
            }

            return ret;
        }

        private static LinearRing GeometryToLinearRing(OSGeo.OGR.Geometry geom)
        {
            Coordinate[] coords = new Coordinate[geom.GetPointCount()];
            for (int i = 0; i < coords.Length; ++i)
            {
                double[] cc = new double[3];
                geom.GetPoint(i, cc);
                // Z is dropped and set to 0.
                coords[i] = new Coordinate(cc[0], cc[1], 0);
            }
            return new LinearRing(coords);
        }

        /// <summary>
        /// Converts a BoundingBox to a NetTopologySuite polygon
        /// </summary>
        /// <param name="bbox">The bounding box</param>
        /// <returns>A NetTopologySuite polygon</returns>
        public static Polygon AsNTSPolygon(BoundingBox bbox)
        {
            // The ring is closed by repeating the first corner, and every corner takes bbox.min.z.
            return new Polygon(new LinearRing(new Coordinate[]{
                new Coordinate(bbox.min.x, bbox.min.y, bbox.min.z),
                new Coordinate(bbox.max.x, bbox.min.y, bbox.min.z),
                new Coordinate(bbox.max.x, bbox.max.y, bbox.min.z),
                new Coordinate(bbox.min.x, bbox.max.y, bbox.min.z),
                new Coordinate(bbox.min.x, bbox.min.y, bbox.min.z),
            }));
        }

        /// <summary>
        /// Converts a EvviRex vertex to a NetTopologySuite coordinate
        /// </summary>
        /// <param name="vertex">A EvviRex vertex</param>
        /// <returns>A NetTopologySuite coordinate</returns>
        public static Coordinate VertexToCoordinate(Vector3d vertex)
        {
            return new Coordinate(vertex.x, vertex.y, vertex.z);
        }

        /// <summary>
        /// Converts a EvviRex vertex list to a list of NetTopologySuite coordinates
        /// </summary>
        /// <param name="vertices">A EvviRex vertex list</param>
        /// <returns>A list of NetTopologySuite coordinates</returns>
        public static Coordinate[] VerticesToCoordinates(List<Vector3d> vertices)
        {
            Coordinate[] coors = new Coordinate[vertices.Count];
            for(int i=0; i<vertices.Count; ++i)
            {
                coors[i] = VertexToCoordinate(vertices[i]);
            }
            return coors;
        }
    }
}
