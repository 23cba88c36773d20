/*
 * Checks the tile sizes in degrees that TerrainLevel gives a level, and the hex tile name it
 * builds from a position.
 */
using EvviRex.Geometry;
using EvviRex.Utils.AF2;
using Xunit;

namespace EvviRex.Tests;

public class UtilsAF2Tests
{
    [Fact]
    public void TerrainLevelTileSizeAndName()
    {
        // Level 10 splits both axes into 1024 tiles.
        Assert.Equal(360.0 / 1024, TerrainLevel.GetTileSizeX(10));
        Assert.Equal(180.0 / 1024, TerrainLevel.GetTileSizeY(10));
        // level 14 tile (8560, 12479) in level-16 units (x4)
        Assert.Equal("14_85C0_C2FC", TerrainLevel.GetName(14, new Vector3D(8.1, 47.1, 0)));
    }
}
