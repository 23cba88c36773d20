/*
 * Tests the X-Plane utilities with xUnit: tile naming in two tile classes, binary layout of saved
 * atoms, and coordinate pool packing. Each test builds its own objects, so no state is shared
 * between them.
 */
using EvviRex.Geometry;
using EvviRex.Uilts.XPlane;
using Xunit;

namespace EvviRex.Tests;

public class XPlaneTests
{
    /// <summary>
    /// Expected names floor each coordinate to the tile size: latitude 33.9 with size 10 gives +30,
    /// longitude 8.1 gives +008, and latitude -0.5 gives -01.
    /// </summary>
    [Theory]
    [InlineData(-119.5, 30.5, 1, "+30-120")]
    [InlineData(-118.2, 33.9, 10, "+30-120")]
    [InlineData(8.1, -0.5, 1, "-01+008")]
    public void TileNamesOfBothCopiesAgree(double lon, double lat, double size, string name)
    {
        Assert.Equal(name, XPTile.GetTileName(new Vector3D(lon, lat, 0), size));
        // Both tile classes must return the same name for the same input.
        Assert.Equal(name, EvviRex.XPUtils.XPTile.GetTileName(new Vector3D(lon, lat, 0), size));
    }

    [Fact]
    public void AtomSavesReversedIdLengthChildrenThenPayload()
    {
        var root = new Atom("HEAD");
        var child = new Atom("PROP");
        child.AddString("a", "b");
        root.Children.Add(child);
        root.AddUInt16(7);
        var ms = new MemoryStream();
        root.Save(new BinaryWriter(ms));
        // Each length counts its own 8-byte header: the child is 8+4=12 and the root is 8+12+2=22.
        // Ids are written byte-reversed.
        Assert.Equal(new byte[] { (byte)'D', (byte)'A', (byte)'E', (byte)'H', 22, 0, 0, 0,
            (byte)'P', (byte)'O', (byte)'R', (byte)'P', 12, 0, 0, 0, (byte)'a', 0, (byte)'b', 0, 7, 0 }, ms.ToArray());
    }

    [Fact]
    public void CoordinatePoolPacksWrapsHeadingAndDecodesDeltas()
    {
        var pool = new CoordinatePool(3);
        pool.SetScaleAndOffset(0, -120, 1);
        pool.SetScaleAndOffset(1, 30, 1);
        pool.SetScaleAndOffset(2, 0, 360);
        pool.AddPoint(-119.5, 30.25, -90);
        Assert.Equal(-119.5, pool.GetCoordinate(0).Longitude, 4);
        Assert.Equal(30.25, pool.GetCoordinate(0).Latitude, 4);
        // Heading -90 is wrapped into the 0 to 360 range as 270.
        Assert.Equal(270, pool.GetHeading(0), 2);

        pool.AddPoint(0, 1, 65000, false);
        pool.AddPoint(0, 2, 1000, true);
        // With the true flag, the third point's raw value in plane 0 is expected to be 464.
        Assert.Equal(464, pool.GetPoint(2, 0));
    }
}
