/*
 * Builds dormer triangles in the constructor from a four-vertex footprint whose vertices 0 to 3
 * are read as left back, left front, right front and right back. After the height provider sets
 * roof heights, the Z of vertex 0 becomes the top of the dormer walls. Two triangular side walls
 * and a front wall close the volume, and DormerRoofType picks the roof polygons. GetVertex derives
 * every corner on demand from the footprint, so the builders and offset helpers need only
 * CreateDormer to have set _footprint and _roofHeight first.
 */
using EvviRex.Geometry;

namespace EvviRex.Object.Building;

public class DormerGeometryGenerator : RoofFlatGeometryGenerator
{
    private readonly Dormer _dormer;
    private readonly RoofHeightProvider _heightProvider;

    /// <summary>
    /// Both fields must be set before any GetVertex call, since every corner and offset is computed
    /// from them.
    /// </summary>
    private Polygon _footprint;
    private double _roofHeight;

    public DormerGeometryGenerator(Dormer dormer, RoofHeightProvider heightProvider)
    {
        _dormer = dormer;
        _heightProvider = heightProvider;

        LoadTextures(_dormer);

        CreateDormer();
    }

    private void CreateDormer()
    {
        _footprint = _dormer.AsPolygon();
        _heightProvider.AssignRoofHeights(_footprint);
        // The front top vertices are set to this Z, so the whole wall top sits at the roof height
        // found at back-left vertex 0.
        _roofHeight = _footprint.GetVertex(0).Coor.Z;

        AddWallPolygons(CreateSideWallPolygons());
        AddWallPolygons(CreateWindowWallPolygons());
        AddRoofPolygons(CreateRoofPolygons());
    }

    private Polygon[] CreateRoofPolygons()
    {
        // Flat and Sloped use one quad, with the Sloped tilt coming from the offset on the back
        // vertices. GabledHipped uses two quads meeting at the ridge from FrontMiddle to
        // BackMiddle, and Hipped adds a front triangle. Any other value throws.
        Polygon[] polygons = _dormer.RoofType switch
        {
            DormerRoofType.Flat or DormerRoofType.Sloped =>
            [
                CreateRoofPolygon(RoofType.Top),
            ],
            DormerRoofType.GabledHipped =>
            [
                CreateRoofPolygon(RoofType.Left),
                CreateRoofPolygon(RoofType.Right),
            ],
            DormerRoofType.Hipped =>
            [
                CreateRoofPolygon(RoofType.Left),
                CreateRoofPolygon(RoofType.Front),
                CreateRoofPolygon(RoofType.Right),
            ],
            _ => throw new NotSupportedException($"Roof type {_dormer.RoofType} is not supported")
        };

        if (RoofTexture != null)
        {
            TextureMapperRoof.MapRoofTexture(polygons, RoofTexture);
        }

        return polygons;
    }

    private Polygon CreateRoofPolygon(RoofType roofType)
    {
        var polygon = new Polygon();

        switch (roofType)
        {
            case RoofType.Left:
                polygon.AddVertex(GetVertex(VertexType.LeftBack));
                polygon.AddVertex(GetVertex(VertexType.LeftFrontTop));
                polygon.AddVertex(GetVertex(VertexType.FrontMiddle));
                polygon.AddVertex(GetVertex(VertexType.BackMiddle));
                break;
            case RoofType.Front:
                polygon.AddVertex(GetVertex(VertexType.LeftFrontTop));
                polygon.AddVertex(GetVertex(VertexType.RightFrontTop));
                polygon.AddVertex(GetVertex(VertexType.FrontMiddle));
                break;
            case RoofType.Right:
                polygon.AddVertex(GetVertex(VertexType.RightFrontTop));
                polygon.AddVertex(GetVertex(VertexType.RightBack));
                polygon.AddVertex(GetVertex(VertexType.BackMiddle));
                polygon.AddVertex(GetVertex(VertexType.FrontMiddle));
                break;
            case RoofType.Top:
                polygon.AddVertex(GetVertex(VertexType.LeftBack));
                polygon.AddVertex(GetVertex(VertexType.LeftFrontTop));
                polygon.AddVertex(GetVertex(VertexType.RightFrontTop));
                polygon.AddVertex(GetVertex(VertexType.RightBack));
                break;
        }

        return polygon;
    }

    /// <summary>
    /// Each side wall is a triangle from the back corner to the bottom and top front corners,
    /// mapped with NoSemanticsFocus.
    /// </summary>
    private Polygon[] CreateSideWallPolygons()
    {
        var polygons = new[]
        {
            CreateWallPolygon(WallType.Left),
            CreateWallPolygon(WallType.Right),
        };

        if (WallTexture != null)
        {
            var textureMapper = new TextureMapperWall(polygons, WallTexture);
            textureMapper.GenerateTextureMapping(TextureMappingMode.NoSemanticsFocus);
        }

        return polygons;
    }

    /// <summary>
    /// The front wall is mapped on its own with SemanticFocus, the only dormer face given that
    /// mode.
    /// </summary>
    private Polygon[] CreateWindowWallPolygons()
    {
        var polygons = new[]
        {
            CreateWallPolygon(WallType.Front),
        };

        if (WallTexture != null)
        {
            var textureMapper = new TextureMapperWall(polygons, WallTexture);
            textureMapper.GenerateTextureMapping(TextureMappingMode.SemanticFocus);
        }

        return polygons;
    }

    /// <summary>
    /// Back corners carry the Sloped offset. Front corners come as Bottom, with height from the
    /// provider, and Top, with Z set to _roofHeight. The two ridge points are built from these.
    /// </summary>
    private Vertex GetVertex(VertexType vertexType)
    {
        switch (vertexType)
        {
            case VertexType.LeftBack:
            {
                var vertex = _footprint.GetVertex(0).Clone();
                vertex.Coor += GetRoofSlopedOffsetVector();
                return vertex;
            }
            case VertexType.RightBack:
            {
                var vertex = _footprint.GetVertex(3).Clone();
                vertex.Coor += GetRoofSlopedOffsetVector();
                return vertex;
            }
            case VertexType.LeftFrontBottom:
            {
                var vertex = _footprint.GetVertex(1).Clone();
                return vertex;
            }
            case VertexType.LeftFrontTop:
            {
                var vertex = _footprint.GetVertex(1).Clone();
                vertex.Coor.Z = _roofHeight;
                return vertex;
            }
            case VertexType.RightFrontBottom:
            {
                var vertex = _footprint.GetVertex(2).Clone();
                return vertex;
            }
            case VertexType.RightFrontTop:
            {
                var vertex = _footprint.GetVertex(2).Clone();
                vertex.Coor.Z = _roofHeight;
                return vertex;
            }
            case VertexType.FrontMiddle:
            {
                // Midpoint of the front top edge, raised by the ridge rise and, for Hipped only,
                // pushed toward the back by half the front width.
                var vertex = GetVertex(VertexType.LeftFrontTop);
                var vertex2 = GetVertex(VertexType.RightFrontTop);
                vertex.Coor = GetRoofHippedRoofHeightVector()
                              + GetRoofHippedFrontOffsetVector()
                              + 0.5 * (vertex.Coor + vertex2.Coor);
                return vertex;
            }
            case VertexType.BackMiddle:
            {
                // Midpoint of the back corners, raised by the ridge rise and pushed further back
                // so the ridge reaches the main roof.
                var vertex = GetVertex(VertexType.LeftBack);
                var vertex2 = GetVertex(VertexType.RightBack);
                vertex.Coor = GetRoofHippedRoofHeightVector()
                              + GetRoofHippedBackOffsetVector()
                              + 0.5 * (vertex.Coor + vertex2.Coor);
                return vertex;
            }
            default:
                throw new NotSupportedException($"Vertex type {vertexType} is not supported");
        }
    }

    private Polygon CreateWallPolygon(WallType wallType)
    {
        var polygon = new Polygon();

        switch (wallType)
        {
            case WallType.Left:
                polygon.AddVertex(GetVertex(VertexType.LeftBack));
                polygon.AddVertex(GetVertex(VertexType.LeftFrontBottom));
                polygon.AddVertex(GetVertex(VertexType.LeftFrontTop));
                break;
            case WallType.Front:
                polygon.AddVertex(GetVertex(VertexType.LeftFrontBottom));
                polygon.AddVertex(GetVertex(VertexType.RightFrontBottom));
                polygon.AddVertex(GetVertex(VertexType.RightFrontTop));
                // Only GabledHipped gets the FrontMiddle apex, making a five-sided gable. Hipped
                // covers that area with its Front roof triangle, and Flat or Sloped keep a
                // straight top edge.
                if (_dormer.RoofType == DormerRoofType.GabledHipped)
                {
                    polygon.AddVertex(GetVertex(VertexType.FrontMiddle));
                }
                polygon.AddVertex(GetVertex(VertexType.LeftFrontTop));
                break;
            case WallType.Right:
                polygon.AddVertex(GetVertex(VertexType.RightFrontBottom));
                polygon.AddVertex(GetVertex(VertexType.RightBack));
                polygon.AddVertex(GetVertex(VertexType.RightFrontTop));
                break;
        }

        return polygon;
    }

    /// <summary>
    /// For Sloped, this moves the back edge to where a roof rising at Slope from the front top edge
    /// meets the line from LeftFrontBottom through LeftBack. With depth d, front wall height h and
    /// rise a = d·tan(Slope), that point lies h·d/(h−a) from the front. Example: d 2, h 1 and Slope
    /// 15 give a ≈ 0.536 and a new depth ≈ 4.31, so the back vertices move 2.31 back and about
    /// 1.155 up.
    /// </summary>
    private Vector3D GetRoofSlopedOffsetVector()
    {
        if (_dormer.RoofType == DormerRoofType.Sloped)
        {
            var topLeftPoint = GetVertex(VertexType.LeftFrontTop).Coor;
            var bottomLeftPoint = _footprint.GetVertex(0).Coor;

            var dormerDepth = (topLeftPoint - bottomLeftPoint).Length();
            var depthForward = (bottomLeftPoint - topLeftPoint).Normalize();
            var angleWidth = dormerDepth * Math.Tan(_dormer.Slope * Math.PI / 180);

            var verticalHeightDormer = _roofHeight - GetVertex(VertexType.LeftFrontBottom).Coor.Z;
            var zoomFactor = dormerDepth / (verticalHeightDormer - angleWidth); //avoids need to compute arctan for angle
            // When a is larger than h the factor is negative and the back corners stay where they
            // are.
            if (zoomFactor > 0)
            {
                var zoomedDepth = verticalHeightDormer * zoomFactor;
                var zoomedAngleWidth = zoomedDepth * Math.Tan(_dormer.Slope * Math.PI / 180);

                var newDepthVector = (zoomedDepth - dormerDepth) * depthForward;
                newDepthVector.Z = zoomedAngleWidth;
                return newDepthVector;
            }
        }

        return new Vector3D(0, 0, 0);
    }

    /// <summary>
    /// Extends the ridge beyond the back corners until it meets the main roof. That roof rises
    /// (baseHipFront − baseHipBack) over depth, so the ridge's remaining height baseHipBack needs
    /// depth·baseHipBack/(baseHipFront − baseHipBack). Example: front bottom Z 0, back Z 2, depth 2
    /// and ridge rise 1 give 3 and 1, hence an offset of 1.
    /// </summary>
    private Vector3D GetRoofHippedBackOffsetVector()
    {
        var baseHeight = _roofHeight + GetRoofHippedRoofHeight();

        var baseHipFront = baseHeight - GetVertex(VertexType.LeftFrontBottom).Coor.Z;
        var baseHipBack = baseHeight - GetVertex(VertexType.LeftBack).Coor.Z;

        var depth = (GetVertex(VertexType.LeftFrontTop).Coor - GetVertex(VertexType.LeftBack).Coor).Length();
        var sideOffset = depth * baseHipBack / (baseHipFront - baseHipBack);

        var vector = (GetVertex(VertexType.LeftBack).Coor - GetVertex(VertexType.LeftFrontTop).Coor).Normalize();
        return sideOffset * vector;
    }

    /// <summary>
    /// GabledHipped keeps FrontMiddle above the front edge so the gable wall can reach it; Hipped
    /// pulls it back by half the front edge length.
    /// </summary>
    private Vector3D GetRoofHippedFrontOffsetVector()
    {
        if (_dormer.RoofType == DormerRoofType.Hipped)
        {
            var vector = (GetVertex(VertexType.LeftBack).Coor - GetVertex(VertexType.LeftFrontTop).Coor).Normalize();
            var length = (GetVertex(VertexType.LeftFrontTop).Coor - GetVertex(VertexType.RightFrontTop).Coor).Length();
            return 0.5 * length * vector;
        }

        return new Vector3D(0, 0, 0);
    }

    private Vector3D GetRoofHippedRoofHeightVector()
    {
        return new Vector3D(0, 0, GetRoofHippedRoofHeight());
    }

    /// <summary>
    /// Rise of a ridge pitched at Slope over half the front width, measured between footprint
    /// vertices 1 and 2. For example, width 2 at Slope 45 gives 1.
    /// </summary>
    private double GetRoofHippedRoofHeight()
    {
        var width = (_footprint.Vertices[2] - _footprint.Vertices[1]).Length();
        return Math.Tan(_dormer.Slope * Math.PI / 180) * 0.5 * width;
    }

    private enum RoofType
    {
        Left,
        Front,
        Right,
        Top,
    }

    /// <summary>
    /// LeftBack, LeftFrontBottom, RightFrontBottom and RightBack match footprint vertices 0 to 3;
    /// the Top and Middle entries are derived in GetVertex.
    /// </summary>
    private enum VertexType
    {
        LeftBack,
        LeftFrontBottom,
        RightFrontBottom,
        RightBack,
        LeftFrontTop,
        RightFrontTop,
        FrontMiddle,
        BackMiddle,
    }

    private enum WallType
    {
        Left,
        Front,
        Right,
    }
}
