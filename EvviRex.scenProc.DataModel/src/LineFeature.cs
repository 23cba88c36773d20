/*
 * Wraps a NetTopologySuite LineString as a BaseFeature, so polylines share the feature interface
 * also used for points and polygons: vertex access, elevation, reprojection, simplification,
 * buffering and polygon overlay. Geometry work is handed to NTS. Results of simplify, buffer and
 * overlay are built as new features and then receive this feature's attributes through
 * CopyAttributesTo. A line has no holes and an area of 0, and its circumference is the sum of its
 * edge lengths. GetOffsetLine is the one path that leaves NTS: it works on local vertices, shifts
 * each vertex along its corner bisector, and converts the result back to WGS84 coordinates.
 */
using System;
using System.Collections.Generic;
using EvviRex.Geometry;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Distance;
using NetTopologySuite.Simplify;
using OSGeo.OSR;
using Coordinate = NetTopologySuite.Geometries.Coordinate;
using CoordinateZ = NetTopologySuite.Geometries.CoordinateZ;
using Geometry = NetTopologySuite.Geometries.Geometry;
using LineString = NetTopologySuite.Geometries.LineString;
using Point = NetTopologySuite.Geometries.Point;
using Polygon = NetTopologySuite.Geometries.Polygon;

namespace EvviRex.scenProc.DataModel;

public class LineFeature: BaseFeature
{
    /// <summary>
    /// The wrapped geometry. Reverse replaces it and ReProject edits its coordinates in place, so
    /// it is the feature's single source of vertices.
    /// </summary>
    internal LineString line;

    public LineFeature(List<Vector3D> vertices)
        : this(NtsHelper.VerticesToCoordinates(vertices))
    {
    }

    public LineFeature(CoordinateZ[] points)
    {
        line = new LineString(points);
    }

    public LineFeature(LineString lineString)
    {
        // Copies the given geometry so that later edits to this feature do not reach the caller's
        // LineString.
        line = lineString.Copy() as LineString;
    }

    public override BaseFeature Copy(bool copyAttributes = true)
    {
        // The constructor copies the geometry, so the clone shares no coordinates with this
        // feature; attributes are copied only when requested.
        var copy = new LineFeature(line);
        if (copyAttributes)
        {
            CopyAttributesTo(copy);
        }
        return copy;
    }

    public override void SetElevation(double elevation)
    {
        for (int i = 0; i < line.NumPoints; i++)
        {
            line.GetPointN(i).Z = elevation;
        }
    }

    public override void SetVertexElevation(double elevation, int index, int hole = -1)
    {
        line.GetPointN(index).Z = elevation;
    }

    protected override double GetArea()
    {
        return 0.0;
    }

    public override BoundingBox GetBoundingBox()
    {
        var env = line.EnvelopeInternal;
        return new BoundingBox()
        {
            Min = { X = env.MinX, Y = env.MinY },
            Max = { X = env.MaxX, Y = env.MaxY }
        };
    }

    public override EvviRex.Geometry.Polygon GetMinimumAreaPolygon()
    {
        var bbox = GetBoundingBox();
        // The minimum-area polygon of a line is taken as its axis-aligned bounding rectangle.
        return bbox.AsPolygon();
    }

    public override int NumberOfHoles()
    {
        return 0;
    }

    public override int NumberOfVertices(int hole = -1)
    {
        return line.NumPoints;
    }

    public override Vector3D GetVertex(int index, int hole = -1)
    {
        // The index wraps around the vertex count, so with 5 vertices, index 5 reads vertex 0.
        index %= NumberOfVertices();
        var point = line.GetPointN(index);
        // Coordinates created without Z carry NaN there; such vertices are reported at elevation
        // 0.
        if (double.IsNaN(point.Z))
        {
            return new Vector3D(point.X, point.Y, 0);
        }
        return new Vector3D(point.X, point.Y, point.Z);
    }

    public override void ReProject(CoordinateTransformation coordinateTransformation)
    {
        // Only X and Y pass through the transformation; Z stays untouched.
        foreach (var coordinate in line.Coordinates)
        {
            var coord = new[] { coordinate.X, coordinate.Y };
            coordinateTransformation.TransformPoint(coord);
            coordinate.X = coord[0];
            coordinate.Y = coord[1];
        }
        // Tells NTS that the coordinates changed, so cached data such as the envelope used by
        // GetBoundingBox is recomputed.
        line.GeometryChanged();
    }

    public void Reverse()
    {
        line = line.Reverse() as LineString;
    }

    public override List<BaseFeature> Simplify(double tolerance)
    {
        List<BaseFeature> features = new();
        // Douglas-Peucker drops vertices lying within tolerance of the simplified path. An empty
        // result gives an empty list, and any result other than a LineString throws.
        var simplified = new DouglasPeuckerSimplifier(line) { DistanceTolerance = tolerance }.GetResultGeometry();
        if (!simplified.IsEmpty)
        {
            if (simplified is LineString)
            {
                var feat = new LineFeature(simplified as LineString);
                CopyAttributesTo(feat);
                features.Add(feat);
            }
            else
            {
                throw new NotSupportedException("Unsupported geometry type " + simplified);
            }
        }

        return features;
    }

    public override List<BaseFeature> Buffer(double size)
    {
        // The buffer outline becomes a single polygon feature carrying this line's attributes.
        var r = new PolygonFeature(line.Buffer(size) as Polygon);
        CopyAttributesTo(r);
        return [r];
    }

    public override List<BaseFeature> Intersection(PolygonFeature poly)
    {
        return Intersection(poly.Polygon);
    }
        
    public List<BaseFeature> Intersection(Polygon poly)
    {
        var inter = line.Intersection(poly);
        return GeometryToFeatureList(inter);
    }

    public override List<BaseFeature> Subtract(PolygonFeature poly)
    {
        var diff = line.Difference(poly.Polygon);
        return GeometryToFeatureList(diff);
    }

    /// <summary>
    /// Turns an overlay result into line features carrying this feature's attributes; each line
    /// of a multi-part result becomes its own feature, other parts are dropped.
    /// </summary>
    private List<BaseFeature> GeometryToFeatureList(NetTopologySuite.Geometries.Geometry geom)
    {
        var list = new List<BaseFeature>();
        for (int i = 0; i < geom.NumGeometries; i++)
        {
            if (geom.GetGeometryN(i) is LineString part && !part.IsEmpty)
            {
                var feat = new LineFeature(part);
                CopyAttributesTo(feat);
                list.Add(feat);
            }
        }
        return list;
    }

    public static List<LineFeature> BaseListToLineList(List<BaseFeature> baseList)
    {
        List<LineFeature> lineList = new List<LineFeature>();
        foreach (var feat in baseList)
        {
            // Entries that are not LineFeatures become null, so the output keeps the input's count
            // and order.
            lineList.Add(feat as LineFeature);
        }

        return lineList;
    }

    public double Distance(Vector3D pos)
    {
        var ptPos = new Point(pos.X, pos.Y, pos.Z);
        // Planar distance from the point to the nearest spot on the line.
        var distance = new DistanceOp(line, ptPos).Distance();
        return distance;
    }

    public Vector3D ClosestPoint(Vector3D pos)
    {
        var ptPos = new Point(pos.X, pos.Y, pos.Z);
        var nearestPoints = new DistanceOp(line, ptPos).NearestPoints();
        // The first nearest point lies on the line; the second lies on the query point.
        var closestPos = nearestPoints[0];
        return new Vector3D(closestPos.X, closestPos.Y, closestPos.Z);
    }

    public LineFeature GetOffsetLine(double dist)
    {
        var vertices = LocalVertices();
        List<Vector3D> newVertices = new List<Vector3D>();
        // Each vertex is moved sideways, perpendicular to its corner bisector. The end vertices
        // use their single adjacent segment as both directions.
        for (int i = 0; i < vertices.Count; i++)
        {
            Vector3D dir1, dir2;
            if (i > 0 && i < vertices.Count - 1)
            {
                dir1 = (vertices[i] - vertices[i - 1]).Normalize();
                dir2 = (vertices[i + 1] - vertices[i]).Normalize();
            }
            else if (i == 0)
            {
                dir2 = (vertices[i + 1] - vertices[i]).Normalize();
                dir1 = dir2;
            }
            else
            {
                dir1 = (vertices[i] - vertices[i - 1]).Normalize();
                dir2 = dir1;
            }

            // Passing 2 * dist makes the half-width equal to dist, so on a straight stretch each
            // vertex moves exactly dist.
            DetermineRadiusAndDirection(dir1, dir2, 2 * dist, out var dir, out var rad);
            // Crossing the bisector with the up vector gives the horizontal perpendicular along
            // which the vertex is shifted.
            var newPos = vertices[i] + rad * dir.Cross(Vector3D.Up);
            newVertices.Add(newPos);
        }
            
        // The shifted local vertices are converted back using the original first vertex as the
        // reference point.
        var newFeature = CreateLine(newVertices, GetVertex(0));
        return newFeature;
    }

    private static LineFeature CreateLine(List<Vector3D> localVertices, Vector3D firstPos)
    {
        var helper = new Coordinates.CoordinateConverter();
        var vertices = new List<Vector3D>();
        foreach (var pos in localVertices)
        {
            var vertex = helper.FlatEarthXYZtoLatLongWGS84(pos, firstPos);
            vertices.Add(vertex);
        }
            
        return new LineFeature(vertices);
    }

    private static void DetermineRadiusAndDirection(Vector3D direction1, Vector3D direction2, double width, out Vector3D direction, out double radius)
    {
        // The sum of the two unit directions points along the bisector of the corner.
        direction = (direction1 + direction2).Normalize();
        var alpha = direction1.ShortestAngleWith(direction2);
        if (alpha < 179.0)
        {
            // The angle is treated as degrees: multiplying by pi and dividing by 360 gives half
            // the angle in radians, and the miter length grows as 1/cos of it. For example, width
            // 10 at a 90-degree turn gives 5 / cos(45°) ≈ 7.07.
            radius = 0.5 * width / Math.Cos(alpha * Math.PI / 360.0);
        }
        else
        {
            // At 179 degrees or more the cosine would approach zero, so the plain half-width is
            // used instead.
            radius = 0.5 * width;
        }
    }

    protected override AttributeString GetFeatureTypeAttribute()
    {
        return new AttributeString("LINE");
    }

    protected override double GetCircumference()
    {
        double circumference = 0;
        // Sums consecutive edges only, so an open polyline gets no closing segment, and fewer than
        // two vertices give 0.
        for (int i = 0; i < NumberOfVertices() - 1; i++)
        {
            Vector3D p0 = GetVertex(i);
            Vector3D p1 = GetVertex(i + 1);
            var edge = new Edge(p0, p1);
            circumference += CalculateLength(edge);
        }

        return circumference;
    }
}
