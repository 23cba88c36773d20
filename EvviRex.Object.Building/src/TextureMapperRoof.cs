/*
 * Assigns texture coordinates to roof faces. Each vertex is projected onto a frame lying in the
 * face, and the result is scaled into one texture segment. The u axis follows the lowest
 * horizontal edge, or the reversed highest one, and v is the face normal crossed with u. Results
 * are written into each vertex's TexCoor in place.
 */
using EvviRex.Geometry;

namespace EvviRex.Object.Building;

public static class TextureMapperRoof
{
    public static void MapRoofTexture(Polygon[] polygons, BuildingTexture roofTexture)
    {
        foreach (Polygon polygon in polygons)
        {
            MapRoofTexture(polygon, roofTexture);
        }
    }

    public static void MapRoofTexture(Polygon pol, BuildingTexture roofTexture)
    {
        BoundingBox boundingBox = pol.GetBoundingBox();
        Edge bottomEdge = FindBottomEdge(pol);
        Edge topEdge = FindTopEdge(pol);
        Vector3D xDirection = new Vector3D(1, 1, 1);
        Vector3D origin = boundingBox.Min;
        // Horizontal edges are found by exact Z equality. Without a bottom edge the origin stays
        // at the bounding box minimum, and without either edge u keeps the (1,1,1) direction.
        if (bottomEdge != null)
        {
            xDirection = bottomEdge.Line.Direction.Normalize();
            origin = bottomEdge.StartVertex.Coor;
        }
        else if(topEdge != null)
        {
            xDirection = -1 * topEdge.Line.Direction.Normalize();
        }

        Vector3D yDirection = pol.GetNormal().Cross(xDirection);
        double minX = double.MaxValue;
        double minY = double.MaxValue;
        double maxX = double.MinValue;
        double maxY = double.MinValue;

        // The first pass stores raw plane coordinates and their extents. The second pass needs the
        // minima before it can shift every vertex to start at zero.
        for (int i = 0; i < pol.NumberOfVertices; i++)
        {
            Vertex vertex = pol.GetVertex(i);
            vertex.TexCoor.X = (vertex.Coor - origin).Dot(xDirection);
            vertex.TexCoor.Y = (vertex.Coor - origin).Dot(yDirection);
            minX = System.Math.Min(minX, vertex.TexCoor.X);
            maxX = System.Math.Max(maxX, vertex.TexCoor.X);
            minY = System.Math.Min(minY, vertex.TexCoor.Y);
            maxY = System.Math.Max(maxY, vertex.TexCoor.Y);
        }

        // A face wider than one segment is shrunk so that its full width maps to exactly one
        // segment. With MaximumSegmentLength 4 and width 10, uFactor is 0.4, so the far vertex
        // gets OffsetX + 10 * 0.4 * SizeX / 4 = OffsetX + SizeX. A width of 2 keeps the factor at
        // 1 and reaches half of SizeX.
        double uFactor = 1.0;
        if (maxX - minX > roofTexture.MaximumSegmentLength)
        {
            uFactor = roofTexture.MaximumSegmentLength / (maxX - minX);
        }
        
        double vFactor = 1.0;
        if (maxY - minY > roofTexture.MaximumSegmentHeight)
        {
            vFactor = roofTexture.MaximumSegmentHeight / (maxY - minY);
        }

        for (int i = 0; i < pol.NumberOfVertices; i++)
        {
            Vertex vertex = pol.GetVertex(i);
            vertex.TexCoor.X = roofTexture.OffsetX + (vertex.TexCoor.X - minX) * uFactor * roofTexture.SizeX / roofTexture.MaximumSegmentLength;
            vertex.TexCoor.Y = roofTexture.OffsetY + (vertex.TexCoor.Y - minY) * vFactor * roofTexture.SizeY / roofTexture.MaximumSegmentHeight;
        }
    }

    private static Edge FindBottomEdge(Polygon pol)
    {
        // Takes the lowest Z over the edge start vertices. An edge counts only if both of its ends
        // sit exactly at that height, and the first such edge wins.
        double bottom = double.MaxValue;
        foreach (Edge edge in pol.Edges)
        {
            bottom = System.Math.Min(bottom, edge.StartVertex.Coor.Z);
        }

        foreach (Edge edge in pol.Edges)
        {
            if (edge.StartVertex.Coor.Z == bottom && edge.EndVertex.Coor.Z == bottom)
            {
                return edge;
            }
        }

        return null;
    }

    private static Edge FindTopEdge(Polygon pol)
    {
        double top = double.MinValue;
        foreach (Edge edge in pol.Edges)
        {
            top = System.Math.Max(top, edge.StartVertex.Coor.Z);
        }

        foreach (Edge edge in pol.Edges)
        {
            if (edge.StartVertex.Coor.Z == top && edge.EndVertex.Coor.Z == top)
            {
                return edge;
            }
        }

        return null;
    }
}
