/*
 * Converts points between geographic coordinates (X longitude, Y latitude in degrees, Z height in
 * metres) and two Cartesian forms. One is a flat-earth projection scaled around a reference point.
 * The other is earth-centred XYZ, which can also be rotated into a frame at a reference point.
 * Angles go to radians on entry and back to degrees on exit, and Z is left unchanged by that step.
 * The geocentric methods add or remove the shared Geoid height, so Z is taken as height above the
 * geoid.
 */
using EvviRex.Geometry;

namespace EvviRex.Coordinates;

public class CoordinateConverter
{
    /// <summary>
    /// Builds a new vector, so the caller's vector is not modified. Only X and Y are scaled; Z
    /// stays in metres.
    /// </summary>
    private Vector3D Deg2Rad(Vector3D deg)
    {
        var rad = new Vector3D(0, 0, deg.Z)
        {
            X = Deg2Rad(deg.X),
            Y = Deg2Rad(deg.Y)
        };

        return rad;
    }

    private static double Deg2Rad(double deg) => (deg * System.Math.PI) / 180;

    private Vector3D Rad2Deg(Vector3D rad)
    {
        var deg = new Vector3D(0, 0, rad.Z)
        {
            X = Rad2Deg(rad.X),
            Y = Rad2Deg(rad.Y)
        };

        return deg;
    }

    private static double Rad2Deg(double rad) => (rad * 180) / System.Math.PI;

    public Vector3D LatLongWGS84toFlatEarthXYZ(Vector3D pos, Vector3D refPoint)
    {
        var flat = new Vector3D(0, 0, pos.Z);
        refPoint = Deg2Rad(refPoint);
        pos = Deg2Rad(pos);

        // The east offset shrinks with the cosine of the reference latitude. One degree of
        // longitude at latitude 0 gives 0.01745 × 6378134.34 ≈ 111319 m, and about half that at
        // latitude 60.
        flat.X = (pos.X - refPoint.X) * semiMajorAxisFS * System.Math.Cos(refPoint.Y);
        flat.Y = (pos.Y - refPoint.Y) * semiMinorAxisFS;

        return flat;
    }

    public Vector3D FlatEarthXYZtoLatLongWGS84(Vector3D pos, Vector3D refPoint)
    {
        var flat = new Vector3D(0, 0, pos.Z);
        refPoint = Deg2Rad(refPoint);

        // pos stays in metres and only the reference is converted to radians. Rad2Deg below turns
        // the sums back into degrees.
        flat.X = pos.X / (semiMajorAxisFS * System.Math.Cos(refPoint.Y)) + refPoint.X;
        flat.Y = pos.Y / (semiMinorAxisFS) + refPoint.Y;

        return Rad2Deg(flat);
    }


    private const double semiMajorAxisFS = 6378134.344407706;
    private const double semiMinorAxisFS = 6367311.808277457;

    private const double semiMajorAxisWGS = 6378137;
    private const double semiMinorAxisWGS = 6356752.3142;
    private const double eccentricityWGS = 0.08181919092890624;

    #region std wgs
    public Vector3D GeoCentricXYZtoLatLongWGS84(Vector3D pos)
    {
        // WGS84
        var LL = new Vector3D();


        LL.X = System.Math.Atan2(pos.Y, pos.X);
        var pa1 = pos.Clone();
        pa1.Z = 0;

        // Distance from the polar axis, computed from the X and Y components only.
        var p = pa1.Length();
        var lat = System.Math.Atan2(p, pos.Z);

        // The latitude is refined in exactly six passes with no convergence test.
        for (int iter = 0; iter < 6; iter++)
        {
            var delta = p / System.Math.Cos(lat) - Rn(lat);
            lat = System.Math.Atan(pos.Z / p * System.Math.Pow(1 - 0.006694380004260814 * (Rn(lat) / (Rn(lat) + delta)), -1));
        }

        LL.Y = lat;
        // The geoid lookup receives the angles in radians, while LL.Z is still zero.
        var geoidAlt = Geoid.Instance.GetGeoidAlt(LL);

        // Subtracting the geoid height makes the returned Z relative to the geoid.
        LL.Z = p / System.Math.Cos(lat) - Rn(lat) - geoidAlt;

        return Rad2Deg(LL);
    }

    /// <summary>
    /// Computes semiMajorAxisWGS / sqrt(1 - (e·sin lat)²), with lat in radians. It equals the
    /// semi-major axis at the equator and grows toward the poles.
    /// </summary>
    private static double Rn(double lat) => semiMajorAxisWGS / System.Math.Sqrt((1 - System.Math.Pow(eccentricityWGS * System.Math.Sin(lat), 2)));

    public Vector3D LatLongWGS84toGeoCentricXYZ(Vector3D pos)
    {

        // WGS84

        var a = new Vector3D();


        // change to radians
        pos = Deg2Rad(pos);

        // coordinate conversion from lon, lat to ecef

        var geoidAlt = Geoid.Instance.GetGeoidAlt(pos);
        // The geoid height is added to the input Z before scaling onto the ellipsoid.
        a.X = ((Rn(pos.Y) + pos.Z + geoidAlt) * System.Math.Cos(pos.Y) * System.Math.Cos(pos.X));
        a.Y = ((Rn(pos.Y) + pos.Z + geoidAlt) * System.Math.Cos(pos.Y) * System.Math.Sin(pos.X));
        a.Z = (System.Math.Pow(0.996647189328169, 2) * Rn(pos.Y) + pos.Z + geoidAlt) * System.Math.Sin(pos.Y);

        return a;
    }

    public Vector3D LatLongWGS84toRelativeGeoCentricXYZ(Vector3D pos, Vector3D refPoint)
    {
        // Both points are turned into earth-centred XYZ first, so their difference is a
        // straight-line offset.
        var refCoords = LatLongWGS84toGeoCentricXYZ(refPoint);

        var localXYZ = LatLongWGS84toGeoCentricXYZ(pos) - refCoords;
        const AxisRotationOrder rotationOrderXYZ = AxisRotationOrder.XYZ_Intrinsic;

        var tran = new Transformation();

        // refPoint is still in degrees here and is passed to the rotations as given. The longitude
        // turn is applied before the latitude tilt.
        tran.SetRotation(0, 0, -90 - refPoint.X, rotationOrderXYZ);
        var tran2 = new Transformation();
        tran2.SetRotation(-90 + refPoint.Y, 0, 0, rotationOrderXYZ);

        localXYZ = tran.Apply(localXYZ);
        localXYZ = tran2.Apply(localXYZ);

        return localXYZ;
    }

    public Vector3D RelativeGeoCentricXYZtoLatLongWGS84(Vector3D pos, Vector3D refPoint)
    {
        const AxisRotationOrder rotationOrderXYZ = AxisRotationOrder.XYZ_Intrinsic;

        var tran2 = new Transformation();

        // Undoes the forward rotations with negated angles in reverse order, then adds the
        // reference back before converting.
        tran2.SetRotation(90 - refPoint.Y, 0, 0, rotationOrderXYZ);
        var tran = new Transformation();
        tran.SetRotation(0, 0, 90 + refPoint.X, rotationOrderXYZ);

        var localXYZ = tran2.Apply(pos);
        localXYZ = tran.Apply(localXYZ);
        var refCoords = LatLongWGS84toGeoCentricXYZ(refPoint);

        localXYZ = refCoords + localXYZ;

        return GeoCentricXYZtoLatLongWGS84(localXYZ);
    }

    public Vector3D LatLongWGS84toRelativeGeoCentricXYZFlat(Vector3D pos, Vector3D refPoint)
    {
        var xyz = LatLongWGS84toRelativeGeoCentricXYZ(pos, refPoint);
        // Keeps X and Y of the rotated offset and zeroes Z.
        xyz.Z = 0;
        return xyz;
    }
    #endregion std wgs

}
