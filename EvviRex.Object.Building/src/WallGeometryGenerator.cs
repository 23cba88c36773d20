/*
 * Builds the wall faces of one building polygon and maps its wall texture onto them. The
 * constructor loads textures first because every later step reads WallTexture. The footprint is
 * split into edges no longer than one texture segment, and each edge gets a column of quads built
 * from a list of heights. Heights hidden by a neighbouring polygon on the same edge are dropped.
 * Each column is textured as a group before it is added.
 */
using System;
using System.Collections.Generic;
using EvviRex.Geometry;

namespace EvviRex.Object.Building;

public class WallGeometryGenerator : GeometryGenerator
{
    private readonly BuildingDefinition _buildingDefinition;
    private readonly BuildingPolygon _polygon;

    public WallGeometryGenerator(BuildingPolygon polygon, BuildingDefinition building)
    {
        _buildingDefinition = building;
        _polygon = polygon;
        LoadTextures(_polygon);
        CreateWalls();
    }

    private void CreateWalls()
    {
        BuildingPolygon footprint = WallGeometryUtils.SplitFootprintByMaximumLength(_polygon, WallTexture);
        for (int i = 0; i < footprint.NumberOfVertices; i++)
        {
            Edge edge = footprint.GetEdge(i);
            Polygon[] wallPolygons = ConstructWallPolygons(edge).ToArray();
            if (WallTexture != null)
            {
                MappingPreference preference = footprint.GetEdgeProperties(edge).TextureMappingPreference;
                TextureMapperWall textureMapperWall = new TextureMapperWall(wallPolygons, WallTexture);
                textureMapperWall.GenerateTextureMapping(WallGeometryUtils.ToTextureMappingMode(preference));
            }

            AddWallPolygons(wallPolygons);
        }
    }

    private List<Polygon> ConstructWallPolygons(Edge edge)
    {
        List<Polygon> polygons = new List<Polygon>();
        List<double> heights = GetWallHeightList(edge);
        // Each consecutive pair of heights gives one quad, so n heights make n - 1 panels and a
        // single height makes none.
        for (int i = 0; i < heights.Count - 1; i++)
        {
            polygons.Add(WallGeometryUtils.ConstructWallPolygon(edge, heights[i], heights[i + 1]));
        }

        return polygons;
    }

    private List<double> GetWallHeightList(Edge edge)
    {
        double height = 0;
        List<double> heights = new List<double> { height };
        // The first panel may reach MaximumSegmentHeight, and later ones that height minus the
        // ground floor, all capped at the polygon height. Height 8, maximum 4 and ground floor 1
        // give 0, 4, 7, 8 before averaging.
        int numberOfSegments = GetNumberOfWallSegments();
        for (int i = 0; i < numberOfSegments; i++)
        {
            if (i == 0)
            {
                height += Math.Min(GetMaximumWallSegmentHeight(), _polygon.Height - height);
            }
            else
            {
                height += Math.Min(GetNextWallSegmentHeight(), _polygon.Height - height);
            }

            heights.Add(height);
        }

        AverageLastTwoHeights(heights);
        AdjustForSharedPolygonStartHeight(heights, edge);
        return heights;
    }

    private void AverageLastTwoHeights(List<double> heights)
    {
        // Moves the second-to-last height midway between its neighbours so the top panel is not a
        // thin strip, but never leaves the top panel taller than MaximumSegmentHeight -
        // GroundFloorHeight; for example, 0, 4, 7, 8 becomes 0, 4, 6, 8. More than two heights
        // needs a texture, so WallTexture is set here.
        if (heights.Count > 2)
        {
            int i = heights.Count - 2;
            double averageHeight = (heights[i + 1] + heights[i - 1]) / 2.0;
            double maximumHeight = WallTexture.MaximumSegmentHeight - WallTexture.GroundFloorHeight;
            if (heights[i + 1] - averageHeight > maximumHeight)
            {
                averageHeight = heights[i + 1] - maximumHeight;
            }

            heights[i] = averageHeight;
        }
    }

    private void AdjustForSharedPolygonStartHeight(List<double> heights, Edge edge)
    {
        double sharedPolygonHeight = GetWallStartHeight(edge);
        // Drops the heights hidden by a neighbour and starts at its height instead. For example,
        // 0, 4, 6, 8 with start 5 becomes 5, 6, 8, while a start of 8 leaves only 8, so no panels
        // are built.
        while (heights[0] < sharedPolygonHeight)
        {
            heights.RemoveAt(0);
        }

        if (heights[0] != sharedPolygonHeight)
        {
            heights.Insert(0, sharedPolygonHeight);
        }
    }

    private int GetNumberOfWallSegments()
    {
        int number = 1;
        if (_polygon.Height > GetMaximumWallSegmentHeight())
        {
            // Rounds up the remaining height over the later segment height: (8 - 4) / 3 rounds up
            // to 2, giving 3 segments.
            number += Convert.ToInt32(Math.Ceiling((_polygon.Height - GetMaximumWallSegmentHeight()) / GetNextWallSegmentHeight()));
        }

        return number;
    }

    private double GetWallStartHeight(Edge edge)
    {
        double startHeight = 0;
        BuildingPolygon sharedPolygon = GetSharedPolygon(edge);
        if(sharedPolygon != null)
        {
            // A shared neighbour hides the wall only up to the lower of the two heights.
            startHeight = Math.Min(_polygon.Height, sharedPolygon.Height);
        }

        return startHeight;
    }

    private BuildingPolygon GetSharedPolygon(Edge edge)
    {
        foreach (BuildingPolygon polygon in _buildingDefinition.GetPolygons())
        {
            if (polygon != _polygon)
            {
                foreach (Edge otherEdge in polygon.Edges)
                {
                    // Matches the edge in either direction on any other building polygon; the
                    // first match wins.
                    if(edge.IsEqualTo(otherEdge) || edge.IsReverseOf(otherEdge))
                    {
                        return polygon;
                    }
                }
            }
        }

        return null;
    }

    private double GetMaximumWallSegmentHeight()
    {
        double maximumSegmentHeight = double.MaxValue;
        if (WallTexture != null)
        {
            maximumSegmentHeight = WallTexture.MaximumSegmentHeight;
        }

        return maximumSegmentHeight;
    }

    private double GetNextWallSegmentHeight()
    {
        double nextSegmentHeight = double.MaxValue;
        if (WallTexture != null)
        {
            nextSegmentHeight = WallTexture.MaximumSegmentHeight - WallTexture.GroundFloorHeight;
            // A ground floor at least as tall as a segment would make later steps zero or
            // negative, so those steps fall back to the full segment height.
            if (nextSegmentHeight <= 0)
            {
                nextSegmentHeight = WallTexture.MaximumSegmentHeight;
            }
        }

        return nextSegmentHeight;
    }
}
