/*
 * Converts geometry from GDAL/OGR and from the program's own geometry types into NetTopologySuite
 * types. OGR polygons become NTS polygons with Z flattened to 0, and invalid results are repaired.
 * Bounding boxes become NTS rectangles, and vertex lists become CoordinateZ arrays.
 */
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using EvviRex.Geometry;
using OSGeo.OGR;
using Coordinate = NetTopologySuite.Geometries.Coordinate;
using CoordinateZ = NetTopologySuite.Geometries.CoordinateZ;
using LinearRing = NetTopologySuite.Geometries.LinearRing;
using Polygon = NetTopologySuite.Geometries.Polygon;

namespace EvviRex.scenProc.DataModel;

public static class NtsHelper
{
    public static List<Polygon> AsNtsPolygons(OSGeo.OGR.Geometry polyGeom)
    {
        var polygons = new List<Polygon>();
        // Ring 0 of the OGR polygon is the exterior; every further ring is taken as a hole.
        var externalRing = GeometryToLinearRing(polyGeom.GetGeometryRef(0));
        var holes = new LinearRing[polyGeom.GetGeometryCount()-1];
        for (var j = 0; j < holes.Length; j++)
        {
            holes[j] = GeometryToLinearRing(polyGeom.GetGeometryRef(j + 1));
        }
        var polygon = new Polygon(externalRing, holes);
        if (polygon.IsValid)
        {
            polygons.Add(polygon);
        }
        else
        {
            // Buffer(0) rebuilds an invalid polygon, such as a self-intersecting bowtie, into
            // valid pieces, possibly several. Only Polygon parts are kept, so the list that comes
            // back can hold one, many or no polygons.
            var rectifiedPolygon = polygon.Buffer(0);
            for (int i = 0; i < rectifiedPolygon.NumGeometries; i++)
            {
                var insidePolygon = rectifiedPolygon.GetGeometryN(i) as Polygon;
                if (insidePolygon != null)
                {
                    polygons.Add(insidePolygon);
                }
            }
        }

        return polygons;
    }

    private static LinearRing GeometryToLinearRing(OSGeo.OGR.Geometry geom)
    {
        var points = new CoordinateZ[geom.GetPointCount()];
        for (var i = 0; i < points.Length; i++)
        {
            var pt = new double[3];
            geom.GetPoint(i, pt);
            // Only X and Y are read; Z is set to 0 for every ring vertex.
            points[i] = new CoordinateZ(pt[0], pt[1], 0.0);
        }

        Coordinate[] coords = points;
        return new LinearRing(coords);
    }

    public static Polygon AsNtsPolygon(this BoundingBox bbox)
    {
        // Five corners run counter-clockwise from Min, with the last repeating the first because a
        // LinearRing must be closed; all of them lie at Min.Z.
        Coordinate[] pointArray =
        [
            new CoordinateZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z),
            new CoordinateZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z),
            new CoordinateZ(bbox.Max.X, bbox.Max.Y, bbox.Min.Z),
            new CoordinateZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z),
            new CoordinateZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z)
        ];

        return new Polygon(new LinearRing(pointArray));

    }

    private static CoordinateZ VertexToCoordinate(Vector3D vertex)
    {
        return new CoordinateZ(vertex.X, vertex.Y, vertex.Z);
    }

    /// <summary>
    /// Keeps the order and Z of each vertex.
    /// </summary>
    public static CoordinateZ[] VerticesToCoordinates(List<Vector3D> vertices)
    {
        CoordinateZ[] coords = new CoordinateZ[vertices.Count];
        for (int i = 0; i < vertices.Count; i++)
        {
            coords[i] = VertexToCoordinate(vertices[i]);
        }

        return coords;
    }
}
