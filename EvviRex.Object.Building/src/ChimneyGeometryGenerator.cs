/*
 * Builds a chimney's triangles in the constructor. The height provider first sets roof heights on
 * the chimney footprint. One vertical quad is then raised from each footprint edge to a shared top
 * height, and the base class caps that top with a flat roof. Textures load before any geometry,
 * preferring the "__CHIMNEY" roof group, because CreateChimneyPolygons reads WallTexture.
 */
using EvviRex.Geometry;

namespace EvviRex.Object.Building;

public class ChimneyGeometryGenerator : RoofFlatGeometryGenerator
{
    private readonly Chimney _chimney;
    private readonly RoofHeightProvider _heightProvider;

    private Polygon _footprint;
    private double _topHeight;

    public ChimneyGeometryGenerator(Chimney chimney, RoofHeightProvider heightProvider)
    {
        _chimney = chimney;
        _heightProvider = heightProvider;

        LoadTextures(_chimney, "__CHIMNEY");

        CreateChimney();
    }

    private void CreateChimney()
    {
        _footprint = _chimney.AsPolygon();

        _heightProvider.AssignRoofHeights(_footprint);

        // The top is level at the highest footprint Z plus Height. For example, vertex heights 5.0
        // and 5.4 with Height 1.0 give a top of 6.4 above every corner.
        _topHeight = _footprint.GetBoundingBox().Max.Z + _chimney.Height;

        AddWallPolygons(CreateChimneyPolygons());
        CreateFlatRoof(_footprint, _topHeight);
    }

    private Polygon[] CreateChimneyPolygons()
    {
        var polygons = new Polygon[_footprint.NumberOfVertices];
        for (var i = 0; i < _footprint.NumberOfVertices; ++i)
        {
            polygons[i] = CreateChimneyPolygon(i);
        }

        if (WallTexture != null)
        {
            var textureMapper = new TextureMapperWall(polygons, WallTexture);
            textureMapper.GenerateTextureMapping(TextureMappingMode.NoSemantics);
        }

        return polygons;
    }

    private Polygon CreateChimneyPolygon(int index)
    {
        var polygon = new Polygon();
        polygon.AddVertex(_footprint.GetVertex(index).Clone());
        polygon.AddVertex(_footprint.GetVertex(index + 1).Clone());
        polygon.AddVertex(_footprint.GetVertex(index + 1).Clone());
        polygon.AddVertex(_footprint.GetVertex(index).Clone());

        // Vertices 2 and 3 are the edge's end and start copies lifted to the top, so each wall
        // runs bottom start, bottom end, top end, top start.
        polygon.GetVertex(2).Coor.Z = _topHeight;
        polygon.GetVertex(3).Coor.Z = _topHeight;

        return polygon;
    }
}
