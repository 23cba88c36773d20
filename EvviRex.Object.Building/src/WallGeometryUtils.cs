/*
 * Geometry helpers for walls: splitting footprint edges to the texture's segment length, extruding
 * one edge into a wall quad between two heights, and turning an edge's mapping preference into a
 * texture mapping mode.
 */
using System;
using EvviRex.Geometry;

namespace EvviRex.Object.Building;

public static class WallGeometryUtils
{
    public static BuildingPolygon SplitFootprintByMaximumLength(BuildingPolygon polygon, BuildingTexture texture)
    {
        BuildingPolygon wallPolygon = polygon.Clone();
        // The vertex count grows as splits are added, so the loop also walks the new pieces, which
        // are no longer than the limit and stay unsplit.
        for (int i = 1; i <= wallPolygon.NumberOfVertices; i++)
        {
            Vector3D vertex0Coor = wallPolygon.GetVertex(i - 1).Coor;
            Vector3D vertex1Coor = wallPolygon.GetVertex(i).Coor;
            double length = (vertex1Coor - vertex0Coor).Length();
            int j = 0;
            // Split points sit at whole multiples of MaximumSegmentLength from the edge start. A
            // length of 10 with limit 4 gives pieces 4, 4, 2, while exactly 8 gives 4, 4. Without
            // a texture the footprint is only cloned.
            while (texture != null && length > texture.MaximumSegmentLength)
            {
                Vector3D segment = (vertex1Coor - vertex0Coor).Normalize();
                Vector3D split = vertex0Coor + segment * (j + 1) * texture.MaximumSegmentLength;
                ((Polygon)wallPolygon).SplitEdge(wallPolygon.Edges[i + j - 1], new Vertex(split));
                length -= texture.MaximumSegmentLength;
                j++;
            }
        }

        return wallPolygon;
    }

    /// <summary>
    /// Does the same splitting as the BuildingPolygon overload, for a plain Polygon.
    /// </summary>
    public static Polygon SplitFootprintByMaximumLength(Polygon polygon, BuildingTexture texture)
    {
        Polygon wallPolygon = polygon.Clone();
        for (int i = 1; i <= wallPolygon.NumberOfVertices; i++)
        {
            Vector3D vertex0Coor = wallPolygon.GetVertex(i - 1).Coor;
            Vector3D vertex1Coor = wallPolygon.GetVertex(i).Coor;
            double length = (vertex1Coor - vertex0Coor).Length();
            int j = 0;
            while (texture != null && length > texture.MaximumSegmentLength)
            {
                Vector3D segment = (vertex1Coor - vertex0Coor).Normalize();
                Vector3D split = vertex0Coor + segment * (j + 1) * texture.MaximumSegmentLength;
                wallPolygon.SplitEdge(wallPolygon.Edges[i + j - 1], new Vertex(split));
                length -= texture.MaximumSegmentLength;
                j++;
            }
        }

        return wallPolygon;
    }

    public static Polygon ConstructWallPolygon(Edge edge, double heightBottom, double heightTop)
    {
        Vector3D heightVectorBottom = new Vector3D(0.0, 0.0, heightBottom);
        Vector3D heightVectorTop = new Vector3D(0.0, 0.0, heightTop);
        Polygon polygon = new Polygon();
        // The order is bottom start, bottom end, top end, top start, so the face's winding, and
        // with it its orientation, follows the edge direction.
        polygon.AddVertex(new Vertex(edge.StartVertex.Coor + heightVectorBottom));
        polygon.AddVertex(new Vertex(edge.EndVertex.Coor + heightVectorBottom));
        polygon.AddVertex(new Vertex(edge.EndVertex.Coor + heightVectorTop));
        polygon.AddVertex(new Vertex(edge.StartVertex.Coor + heightVectorTop));

        return polygon;
    }

    public static TextureMappingMode ToTextureMappingMode(MappingPreference preference)
    {
        // Every MappingPreference member has a same-named mode, so only undefined values, such as
        // an out-of-range cast, throw.
        return preference switch
        {
            MappingPreference.NoPreference => TextureMappingMode.NoPreference,
            MappingPreference.Window => TextureMappingMode.Window,
            MappingPreference.Door => TextureMappingMode.Door,
            MappingPreference.DoorWindow => TextureMappingMode.DoorWindow,
            MappingPreference.NoSemantics => TextureMappingMode.NoSemantics,
            _ => throw new NotSupportedException($"MappingPreference {preference} is not supported")
        };
    }
}
