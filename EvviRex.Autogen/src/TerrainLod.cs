/*
 * Represents a longitude/latitude cell in a quadtree whose root starts at (-180, 90) and measures
 * 480 by 360 degrees. Each name digit picks a quadrant: 0 top-left, 1 top-right, 2 bottom-left, 3
 * bottom-right. The static factories build a cell from a digit string, a point or a bounding box.
 * The conversion methods map between geographic coordinates and positions relative to the cell.
 */
using System;
using EvviRex.Geometry;

namespace EvviRex.Autogen;

public class TerrainLod(double lon, double lat, double lonsize, double latsize)
{
    public Vector3D TopLeft { get; } = new(lon, lat, 0);

    public Vector3D Size { get; set; } = new(lonsize, latsize, 0);

    public string Name { get; internal set; }

    public BoundingBox Extends =>
        new()
        {
            Min =
            {
                X = TopLeft.X,
                Y = TopLeft.Y - Size.Y
            },
            Max =
            {
                X = TopLeft.X + Size.X,
                Y = TopLeft.Y
            }
        };

    /// <summary>
    /// Halves the size; quadrants 2 and 3 move the top edge down and odd quadrants move the left
    /// edge right. For example, root quadrant 3 gives size 240×180 with TopLeft (60, -90).
    /// </summary>
    private void DescendToQuadrant(int quadrant)
    {
        Size /= 2;
        if (quadrant > 1) TopLeft.Y -= Size.Y;

        if (quadrant % 2 == 1) TopLeft.X += Size.X;
    }

    /// <summary>
    /// Y offsets are negative inside the cell because TopLeft is its upper edge. Points exactly on
    /// a midline go to the top or left quadrant. The point is not checked to lie inside the cell.
    /// </summary>
    private int GetQuadrant(Vector3D pos)
    {
        var quad = 0;
        var offsetPos = pos - TopLeft;
        if (offsetPos.Y < -0.5 * Size.Y) quad += 2;

        if (offsetPos.X > 0.5 * Size.X) quad += 1;

        return quad;
    }

    /// <summary>
    /// Non-digit characters are skipped. For example, "03" first gives 240×180 at (-180, 90), then
    /// 120×90 at (-60, 0).
    /// </summary>
    public static TerrainLod GetFromString(string lodString)
    {
        var lod = new TerrainLod(-180, 90, 480, 360)
        {
            Name = lodString
        };

        for (var i = 0; i < lodString.Length; i++)
            if (char.IsDigit(lodString, i))
                lod.DescendToQuadrant(Convert.ToInt32(lodString.Substring(i, 1)));

        return lod;
    }

    public static TerrainLod GetFromCenterCoordinate(Vector3D pos, int qmidLevel = 15)
    {
        var lod = new TerrainLod(-180, 90, 480, 360);

        for (var i = 0; i < qmidLevel; i++)
        {
            var quad = lod.GetQuadrant(pos);
            lod.Name += quad.ToString();
            lod.DescendToQuadrant(quad);
        }

        return lod;
    }

    /// <summary>
    /// The returned cell keeps the box's exact extents; only its Name comes from descending a root
    /// cell until it is no wider than the box. If the box is 480 or more wide, the loop never runs
    /// and Name stays null.
    /// </summary>
    public static TerrainLod GetFromBoundingBox(BoundingBox bbox)
    {
        var lonsize = bbox.Max.X - bbox.Min.X;
        var latsize = bbox.Max.Y - bbox.Min.Y;

        var lod = new TerrainLod(bbox.Min.X, bbox.Max.Y, lonsize, latsize);

        var reflod = new TerrainLod(-180, 90, 480, 360);
        var center = bbox.Center;
        while (reflod.Size.X > lonsize)
        {
            var quad = reflod.GetQuadrant(center);
            reflod.Name += quad.ToString();
            reflod.DescendToQuadrant(quad);
            lod.Name = reflod.Name;
        }

        return lod;
    }

    public static string QMIDName(Vector3D pos, int level)
    {
        // Row and column indices at this level, with 2^level cells across 360 degrees of latitude
        // and 480 of longitude. For example, level 2 at (0, 0) gives row 1 and column 1, so the
        // name is "0101".
        var lat = Convert.ToInt32(Math.Floor((90.0 - pos.Y) * Math.Pow(2, level) / 360.0));
        var lon = Convert.ToInt32(Math.Floor((180.0 + pos.X) * Math.Pow(2, level) / 480.0));
        var format = "00";
        // Zero padding is 2 digits up to level 7, 3 for levels 8–10, 4 for 11–13 and 5 above.
        if (level > 7) format += "0";

        if (level > 10) format += "0";

        if (level > 13) format += "0";

        return lon.ToString(format) + lat.ToString(format);
    }

    /// <summary>
    /// Gives 0..1 across the cell, with Y growing downward from the top edge;
    /// ToGeographicalCoordinates reverses it.
    /// </summary>
    public Vector3D ToLocalCoordinates(Vector3D pos)
    {
        var offsetPos = pos - TopLeft;
        return new Vector3D
        {
            X = offsetPos.X / Size.X,
            Y = -offsetPos.Y / Size.Y
        };
    }

    public Vector3D ToGeographicalCoordinates(Vector3D agnPos)
    {
        return new Vector3D
        {
            X = TopLeft.X + agnPos.X * Size.X,
            Y = TopLeft.Y - agnPos.Y * Size.Y
        };
    }

    /// <summary>
    /// Same as ToLocalCoordinates but shifted so the cell centre is 0 and the edges are ±0.5.
    /// </summary>
    public Vector3D ToLocalCoordinatesCenter(Vector3D pos)
    {
        var offsetPos = pos - TopLeft;
        return new Vector3D
        {
            X = offsetPos.X / Size.X - 0.5,
            Y = -offsetPos.Y / Size.Y - 0.5
        };
    }

    public Vector3D ToGeographicalCoordinatesCenter(Vector3D agnPos)
    {
        return new Vector3D
        {
            X = TopLeft.X + (agnPos.X + 0.5) * Size.X,
            Y = TopLeft.Y - (agnPos.Y + 0.5) * Size.Y
        };
    }
}
