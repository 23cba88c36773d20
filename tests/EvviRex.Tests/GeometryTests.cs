/*
 * Checks the geometry library on small hand-made shapes. The tests cover quaternion and matrix
 * rotations, translation of a vertex and its normal, point-in-polygon tests and triangulation of a
 * concave polygon, spike removal, collinear segment intersection, and boolean operations measured
 * by area. MakePolygon builds a polygon in the Z = 0 plane from x,y pairs. Area sums the triangle
 * areas of several polygons, so a boolean result is compared as one number.
 */
using EvviRex.Geometry;
using Xunit;

namespace EvviRex.Tests;

public class GeometryTests
{
    private static Polygon MakePolygon(params double[] xy)
    {
        var poly = new Polygon();
        for (int i = 0; i < xy.Length; i += 2) poly.AddVertex(new Vertex(xy[i], xy[i + 1], 0));
        return poly;
    }

    private static double Area(IEnumerable<Polygon> polygons) =>
        polygons.Sum(p => Triangulator.TriangulatePolygon(p).Sum(t => t.GetArea()));

    private static void AssertNear(Vector3D expected, Vector3D actual)
    {
        // Nine decimal places leaves room only for the rounding in sqrt(0.5).
        Assert.Equal(expected.X, actual.X, 9);
        Assert.Equal(expected.Y, actual.Y, 9);
        Assert.Equal(expected.Z, actual.Z, 9);
    }

    [Fact]
    public void QuaternionRotationTurnsVectorAndInverseTurnsItBack()
    {
        double h = Math.Sqrt(0.5);
        var q = new Quaternion(0, 0, h, h); // 90 degrees about Z
        var trans = new Transformation();
        trans.SetRotation(q);
        // The quaternion is (x, y, z, w). With z = w = sqrt(0.5), the half angle is 45 degrees, so
        // the turn is 90 degrees and (1, 0, 0) goes to (0, 1, 0).
        AssertNear(new Vector3D(0, 1, 0), trans.Apply(new Vector3D(1, 0, 0)));

        var back = new Transformation();
        back.SetRotation(q.Inverse());
        AssertNear(new Vector3D(1, 0, 0), back.Apply(trans.Apply(new Vector3D(1, 0, 0))));

        // Multiply(z90, x90) turns by x90 first: Y goes to Z, which z90 keeps
        trans.SetRotation(Quaternion.Multiply(q, new Quaternion(h, 0, 0, h)));
        AssertNear(new Vector3D(0, 0, 1), trans.Apply(new Vector3D(0, 1, 0)));
        // the matrix gives the normalized quaternion back
        var r = new Transformation();
        r.SetRotation(new Quaternion(0, 0, 2 * h, 2 * h).Normalize());
        var rq = r.GetRotationAsQuaternion();
        Assert.Equal(h, rq.Z, 9);
        Assert.Equal(h, rq.W, 9);
    }

    [Fact]
    public void TranslationMovesTheVertexButNotItsNormal()
    {
        var trans = new Transformation();
        trans.SetTranslation(10, 0, 0);
        // The coordinate moves by (10, 0, 0), from (1, 2, 3) to (11, 2, 3), while the normal stays
        // (0, 0, 1).
        var moved = trans.Apply(new Vertex(new Vector3D(1, 2, 3), new Vector3D(0, 0, 1), new Vector2D()));
        AssertNear(new Vector3D(11, 2, 3), moved.Coor);
        AssertNear(new Vector3D(0, 0, 1), moved.Normal);
        var normal = new Vector3D(0, 0, 1, Vector3D.VectorType.Normal);
        // A normal made with VectorType.Normal is compared as a whole vector with Equal, rather
        // than per component.
        Assert.Equal(normal, trans.Apply(new Vertex(new Vector3D(), normal, new Vector2D())).Normal);
    }

    [Fact]
    public void ConcavePolygonInsideTestAndTriangulation()
    {
        // L shape, area 3, notch at (1..2, 1..2)
        var poly = MakePolygon(0, 0, 2, 0, 2, 1, 1, 1, 1, 2, 0, 2);
        // (0.5, 1.5) lies in the upper-left arm, (1.5, 1.5) in the notch, and (1, 1.5) on the
        // notch's edge at x = 1.
        Assert.Equal(InsidePolygon.Inside, poly.IsInside(new Vector3D(0.5, 1.5, 0)));
        Assert.Equal(InsidePolygon.Outside, poly.IsInside(new Vector3D(1.5, 1.5, 0)));
        Assert.Equal(InsidePolygon.OnEdge, poly.IsInside(new Vector3D(1, 1.5, 0)));

        var triangles = Triangulator.TriangulatePolygon(poly, out bool ok);
        Assert.True(ok);
        // A six-vertex simple polygon splits into 6 - 2 = 4 triangles, whose areas must add up to
        // 3.
        Assert.Equal(4, triangles.Count);
        Assert.Equal(3.0, triangles.Sum(t => t.GetArea()), 9);
    }

    [Fact]
    public void CleanPolygonDropsARemovedSpikeFromTheBoundingBox()
    {
        // (10, 30) is a spike: the edge goes up from (10, 10) and straight back down to it.
        var poly = MakePolygon(0, 0, 10, 0, 10, 10, 10, 30, 10, 10, 0, 10);
        Assert.Equal(30, poly.GetBoundingBox().Max.Y);
        poly.CleanPolygon();
        // Dropping the spike leaves the four-vertex square. The box must then end at Y = 10, so it
        // has to be worked out after the clean.
        Assert.Equal(4, poly.NumberOfVertices);
        Assert.Equal(10, poly.GetBoundingBox().Max.Y);
    }

    [Fact]
    public void CollinearSegmentsIntersectOnlyWhereTheyMeet()
    {
        var start = new Vector3D(0, 0, 0);
        // The segments (0,0)-(1,2) and (0,0)-(2,4) lie on one line and overlap from (0,0) to
        // (1,2), so both are hit.
        var intersection = new LineIntersection(new Line(start, new Vector3D(1, 2, 0)), new Line(start, new Vector3D(2, 4, 0)));
        Assert.True(intersection.DoIntersect);
        Assert.True(intersection.IntersectsOnA && intersection.IntersectsOnB);

        // On the same line but apart, neither segment is hit.
        var apart = new LineIntersection(new Line(start, new Vector3D(1, 0, 0)), new Line(new Vector3D(2, 0, 0), new Vector3D(3, 0, 0)));
        Assert.False(apart.IntersectsOnA || apart.IntersectsOnB || apart.IntersectsOnCornerA || apart.IntersectsOnCornerB);
    }

    [Fact]
    public void BooleanUnionAndIntersectionOfOverlappingSquares()
    {
        var a = MakePolygon(0, 0, 2, 0, 2, 2, 0, 2);
        var b = MakePolygon(1, 1, 3, 1, 3, 3, 1, 3);
        var op = new BooleanOperator(a, b);
        // The 2 x 2 squares overlap in the unit square 1..2 by 1..2. The union is 4 + 4 - 1 = 7,
        // the intersection 1, and A minus B 4 - 1 = 3, each to six decimals.
        Assert.Equal(7.0, Area(op.Union), 6);
        Assert.Equal(1.0, Area(op.Intersection), 6);
        Assert.Equal(3.0, Area(op.AminusB), 6);
    }
}
