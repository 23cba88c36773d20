/*
 * Represents a single position as a BaseFeature, stored as a Vector3D with X as longitude and Y as
 * latitude when built from lon/lat. Most geometric operations reduce to trivial cases: one vertex,
 * no holes, zero area and a degenerate bounding box. Buffering goes through NetTopologySuite.
 * Polygon intersection and subtraction become a containment test that keeps or drops a copy of the
 * point with its attributes.
 */
using System.Collections.Generic;
using EvviRex.Geometry;
using NetTopologySuite.Geometries;
using OSGeo.OSR;
using Point = NetTopologySuite.Geometries.Point;
using Polygon = EvviRex.Geometry.Polygon;

namespace EvviRex.scenProc.DataModel;

public class PointFeature: BaseFeature
{
    /// <summary>
    /// The reference is fixed but the vector is mutable: SetElevation and ReProject change it in
    /// place, and GetVertex hands out this same instance.
    /// </summary>
    private readonly Vector3D point;

    public PointFeature(double lon, double lat, double alt = 0)
    {
        point = new Vector3D(lon, lat, alt);
    }

    public PointFeature(Vector3D pos)
    {
        // The given vector is stored rather than cloned, so later edits made through either
        // reference are shared.
        point = pos;
    }

    public override BaseFeature Copy(bool copyAttributes = true)
    {
        var copy = new PointFeature(point.X, point.Y, point.Z);
        if (copyAttributes)
        {
            CopyAttributesTo(copy);
        }
        return copy;
    }

    public override void SetElevation(double elevation)
    {
        point.Z = elevation;
    }

    public override void SetVertexElevation(double elevation, int index, int hole = -1)
    {
        point.Z = elevation;
    }

    protected override double GetArea()
    {
        return 0.0;
    }

    public override BoundingBox GetBoundingBox()
    {
        // The clones keep users of the box from moving the point; Min equals Max.
        return new BoundingBox()
        {
            Min = point.Clone(),
            Max = point.Clone()
        };
    }

    public override Polygon GetMinimumAreaPolygon()
    {
        var bbox = GetBoundingBox();
        return bbox.AsPolygon();
    }

    public override int NumberOfHoles()
    {
        return 0;
    }

    public override int NumberOfVertices(int hole = -1)
    {
        return 1;
    }

    public override Vector3D GetVertex(int index, int hole = -1)
    {
        // Index and hole are ignored; every index returns the one point.
        return point;
    }

    public override void ReProject(CoordinateTransformation coordinateTransformation)
    {
        double[] coordinate = new double[2] { point.X, point.Y };
        // Only X and Y are transformed; Z keeps its value.
        coordinateTransformation.TransformPoint(coordinate);

        point.X = coordinate[0];
        point.Y = coordinate[1];
    }

    public override List<BaseFeature> Simplify(double tolerance)
    {
        var feat = Copy();
        return [feat];
    }

    public override List<BaseFeature> Buffer(double size)
    {
        // NTS buffers the point into a polygon approximating a circle of radius size, in
        // coordinate units.
        var pt = new Point(point.X, point.Y, point.Z);
        var r = new PolygonFeature(pt.Buffer(size) as NetTopologySuite.Geometries.Polygon);
        CopyAttributesTo(r);
        return [r];
    }

    private List<BaseFeature> CopyPointAsList()
    {
        var feat = Copy();
        return [feat];
    }

    public override List<BaseFeature> Intersection(PolygonFeature poly)
    {
        // Containment decides the result: inside keeps a copy, and outside gives an empty list;
        // Subtract applies the inverse test.
        if (poly.IsInside(point))
        {
            return CopyPointAsList();
        }
        return new List<BaseFeature>();
    }

    public override List<BaseFeature> Subtract(PolygonFeature poly)
    {
        if (!poly.IsInside(point))
        {
            return CopyPointAsList();
        }
        return new List<BaseFeature>();
    }

    public static List<PointFeature> BaseListToPointList(List<BaseFeature> baseList)
    {
        var pointList = new List<PointFeature>();
        foreach (var feat in baseList)
        {
            // Non-point entries turn into nulls, keeping the count and order.
            pointList.Add(feat as PointFeature);
        }
        return pointList;
    }

    protected override AttributeString GetFeatureTypeAttribute()
    {
        return new AttributeString("POINT");
    }
}
