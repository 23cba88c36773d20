/*
 * Names the terrain tile containing a position at a level by splitting X+180 and Y+90 into 2^level
 * columns and rows.
 */
namespace EvviRex.Utils.AF2;

using System;
using EvviRex.Geometry;

public static class TerrainLevel
{
    public static string GetName(
        int level,
        Vector3D pos)
    {
        int nx = Convert.ToInt32(Math.Floor(
            (pos.X + 180.0) / GetTileSizeX(level)));
        int ny = Convert.ToInt32(Math.Floor(
            (pos.Y + 90.0) / GetTileSizeY(level)));
        // Scales the tile index to level-16 units, e.g. level 10 gives 64, so nx 5 prints as 0140.
        int precision = Convert.ToInt32(Math.Pow(2, (16 - level)));
        return string.Format(
            "{0}_{1}_{2}",
            level.ToString("00"),
            (nx * precision).ToString("X4"),
            (ny * precision).ToString("X4"));
    }

    public static double GetTileSizeX(int level)
    {
        return 360.0 / Math.Pow(2.0, level);
    }

    public static double GetTileSizeY(int level)
    {
        return 180.0 / Math.Pow(2.0, level);
    }
}
