/*
 * Maps a wall texture onto a set of wall panels, such as the stacked quads built for one footprint
 * edge. For each panel it works out the wanted area in texture-segment units and asks
 * BuildingTexture.FindMapping for a resulting rectangle. It then spreads the panel's vertices over
 * that rectangle by projecting them onto the wall plane. The running length and the previous
 * panel's bounding box carry over between panels, so the order of the polygons matters, and a
 * second GenerateTextureMapping call continues from the stored length.
 */
using System;
using System.Drawing;
using EvviRex.Geometry;
using EvviRex.Utils;

namespace EvviRex.Object.Building;

public class TextureMapperWall
{
    private readonly Polygon[] _polygons;
    private readonly BuildingTexture _wallTexture;

    /// <summary>
    /// Summed horizontal length of the non-stacked panels so far, used as the next panel's u start.
    /// </summary>
    private double _totalLength;

    /// <summary>
    /// Bounding box of the previous panel, compared against the next one to detect a panel stacked
    /// on the same footprint.
    /// </summary>
    private bool _hasPrevious;
    private double _previousStart;
    private double _previousMinX;
    private double _previousMinY;
    private double _previousSizeX;
    private double _previousSizeY;

    public TextureMapperWall(Polygon[] polygons, BuildingTexture wallTexture)
    {
        _polygons = polygons;
        _wallTexture = wallTexture;
    }

    public void GenerateTextureMapping(TextureMappingMode textureMappingMode)
    {
        foreach (Polygon polygon in _polygons)
        {
            RequestedMapping requestedMapping = new RequestedMapping(GetDesiredTexCoordinateArea(polygon));
            ResultingMapping mapping = _wallTexture.FindMapping(requestedMapping, textureMappingMode);
            ApplyTextureMapping(polygon, mapping.Rectangle);
        }
    }

    private RectangleF GetDesiredTexCoordinateArea(Polygon polygon)
    {
        double length = GetPolygonProjectedLength(polygon);
        BoundingBox boundingBox = polygon.GetBoundingBox();
        // u starts where the previous panel ended, wrapped to one segment; a panel stacked on the
        // same footprint reuses the start of the panel below. Panels above ground
        // start at the ground-floor height in v, so they skip the ground-floor band.
        bool stacked = _hasPrevious && boundingBox.Min.X == _previousMinX && boundingBox.Min.Y == _previousMinY &&
                       boundingBox.Size.X == _previousSizeX && boundingBox.Size.Y == _previousSizeY;
        double start = stacked ? _previousStart : _totalLength;
        // With MaximumSegmentLength 4, a first panel 3 long gets u 0 and width 0.75. The next
        // separate panel, 2 long, starts at 3 % 4 / 4 = 0.75 with width 0.5. The height in v is
        // the panel height over MaximumSegmentHeight.
        RectangleF texCoor = new RectangleF(
            Convert.ToSingle(start % _wallTexture.MaximumSegmentLength / _wallTexture.MaximumSegmentLength),
            Convert.ToSingle(boundingBox.Min.Z > 0 ? _wallTexture.GroundFloorHeight / _wallTexture.MaximumSegmentHeight : 0),
            Convert.ToSingle(length / _wallTexture.MaximumSegmentLength),
            Convert.ToSingle(boundingBox.Size.Z / _wallTexture.MaximumSegmentHeight)
        );
    
        if (!stacked)
        {
            _previousStart = _totalLength;
            _totalLength += length;
        }

        _hasPrevious = true;
        _previousMinX = boundingBox.Min.X;
        _previousMinY = boundingBox.Min.Y;
        _previousSizeX = boundingBox.Size.X;
        _previousSizeY = boundingBox.Size.Y;
        return texCoor;
    }
    
    private Vector3D GetPolygonProjectedVector(Polygon polygon)
    {
        Vector3D boundingBoxSize = polygon.GetBoundingBox().Size;
        boundingBoxSize.Z = 0;
        // The length does not depend on the sign, so a flip only mirrors the mapping. With flips
        // allowed a random draw decides; otherwise the vector is reversed when its cross product
        // with Up points against the face normal. Length and direction each compute the vector
        // separately, each with its own draw.
        if ((_wallTexture.AllowHorizontalFlip && RandomHelper.Instance.NextDouble() > 0.5) || 
            !_wallTexture.AllowHorizontalFlip && boundingBoxSize.Cross(Vector3D.Up).Dot(polygon.GetNormal()) < 0)
        {
            boundingBoxSize *= -1.0;
        }

        return boundingBoxSize;
        
    }

    private double GetPolygonProjectedLength(Polygon polygon)
    {
        return GetPolygonProjectedVector(polygon).Length();
    }
    
    private Vector3D GetPolygonProjectedDirection(Polygon polygon)
    {
        return GetPolygonProjectedVector(polygon).Normalize();
    }

    private void ApplyTextureMapping(Polygon polygon, RectangleF mappingRect)
    {
        // Vertices are projected onto the horizontal direction and Up, then scaled to the unit
        // square, so each normalized coordinate picks a point inside mappingRect. That point is
        // then multiplied by SizeX or SizeY and shifted by the texture offsets.
        Polygon projectedPolygon = GetProjectedPolygon(polygon);

        for (int i = 0; i < polygon.NumberOfVertices; i++)
        {
            Vertex vertex = polygon.GetVertex(i);
            Vector2D uv = GetUv(projectedPolygon.GetVertex(i).Coor, mappingRect);
            vertex.TexCoor.X = _wallTexture.OffsetX + uv.X * _wallTexture.SizeX;
            vertex.TexCoor.Y = _wallTexture.OffsetY + uv.Y * _wallTexture.SizeY;
        }
    }

    private static Vector2D GetUv(Vector3D projectedVertex, RectangleF mappingRect)
    {
        return new Vector2D(mappingRect.X + projectedVertex.X * mappingRect.Width,
            mappingRect.Y + projectedVertex.Y * mappingRect.Height);
    }
    
    private Polygon GetProjectedPolygon(Polygon polygon)
    {
        Vector3D projectedDirection = GetPolygonProjectedDirection(polygon);
        Polygon projectedPolygon = new Polygon();
        for (int i = 0; i < polygon.NumberOfVertices; i++)
        {
            Vector3D coor = polygon.GetVertex(i).Coor;
            Vector3D projectedCoor = new Vector3D
            {
                X = coor.Dot(projectedDirection),
                Y = coor.Dot(Vector3D.Up),
                Z = 0.0
            };
            projectedPolygon.AddVertex(new Vertex(projectedCoor));
        }

        return NormalizePolygon(projectedPolygon);
    }

    private static Polygon NormalizePolygon(Polygon polygon)
    {
        BoundingBox boundingBox = polygon.GetBoundingBox();
        Polygon normalizedPolygon = new Polygon();
        for (int i = 0; i < polygon.NumberOfVertices; i++)
        {
            Vector3D coor = polygon.GetVertex(i).Coor;
            coor -= boundingBox.Min;
            // Divides x and y by the bounding box size, putting both between 0 and 1; z is already
            // 0 and is divided by 1.
            coor /= new Vector3D(boundingBox.Size.X, boundingBox.Size.Y, 1);
            normalizedPolygon.AddVertex(new Vertex(coor));
        }

        return normalizedPolygon;
    }
}
