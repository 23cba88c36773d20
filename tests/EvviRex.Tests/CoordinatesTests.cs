/*
 * Checks the WGS84 conversions: geodetic to Earth-centred with the EGM96 geoid height added, back
 * again, and to and from coordinates relative to a reference point.
 */
using EvviRex.Coordinates;
using EvviRex.Geometry;
using Xunit;

namespace EvviRex.Tests;

public class CoordinatesTests
{
    private readonly CoordinateConverter conv = new();

    [Fact]
    public void GeocentricConversionAddsEgm96GeoidHeight()
    {
        // node lat 0 lon 0 of egm96_15.gtx is 17.162 m; between nodes the height is interpolated
        var ecef = conv.LatLongWGS84toGeoCentricXYZ(new Vector3D(0, 0, 0));
        // At latitude 0, longitude 0 the point lies on the X axis, so X is the 6378137 m
        // equatorial radius plus the geoid height.
        Assert.Equal(6378137 + 17.162, ecef.X, 2);
        Assert.Equal(0, ecef.Y, 6);
        Assert.Equal(0, ecef.Z, 6);
        // nearest nodes around lat 47.1 lon 8.1: 48.389, 48.337, 47.896, 47.630; around lat 30.5 lon -119.5: -41.901 .. -41.547
        Assert.InRange(Geoid.Instance.GetGeoidAlt(new Vector3D(8.1 * Math.PI / 180, 47.1 * Math.PI / 180, 0)), 47.63, 48.39);
        Assert.InRange(Geoid.Instance.GetGeoidAlt(new Vector3D(-119.5 * Math.PI / 180, 30.5 * Math.PI / 180, 0)), -41.91, -41.54);
    }

    [Theory]
    [InlineData(8.1, 47.1, 500)]
    [InlineData(-119.5, -33.9, 12)]
    public void GeodeticGeocentricAndRelativeRoundTrip(double lon, double lat, double alt)
    {
        var pos = new Vector3D(lon, lat, alt);
        var back = conv.GeoCentricXYZtoLatLongWGS84(conv.LatLongWGS84toGeoCentricXYZ(pos));
        Assert.Equal(lon, back.X, 8);
        Assert.Equal(lat, back.Y, 8);
        Assert.Equal(alt, back.Z, 3);

        var refPoint = new Vector3D(lon + 0.01, lat - 0.01, 0);
        var local = conv.LatLongWGS84toRelativeGeoCentricXYZ(pos, refPoint);
        // 0.01 degree of latitude is about 1.11 km. 0.01 degree of longitude is about 0.76 km at
        // 47.1 and 0.93 km at -33.9, giving about 1.35 km and 1.44 km in all.
        Assert.InRange(local.Length(), 1000, 1600); // about 1.4 km away
        back = conv.RelativeGeoCentricXYZtoLatLongWGS84(local, refPoint);
        Assert.Equal(lon, back.X, 8);
        Assert.Equal(lat, back.Y, 8);
        Assert.Equal(alt, back.Z, 3);
    }
}
