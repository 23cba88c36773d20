/*
 * Builds a flat roof surrounded by a parapet. The outer footprint gets walls from the building
 * height up to the parapet top, and an inward buffer of the parapet width gives the inner
 * footprint. The ring between the two footprints is capped at the top, inner walls drop by the
 * parapet depth, and the roof surface sits at that lower level. Walls are split to the texture's
 * maximum length, and each piece is textured on its own.
 */
using EvviRex.Geometry;
using EvviRex.Utils;

namespace EvviRex.Object.Building
{
    public class RoofParapetsGeometryGenerator : GeometryGenerator
    {
        public void CreateParapetsRoof(BuildingPolygon building)
        {
            LoadTextures(building);
            CreateParapetsRoof(building,
                    building.Height, building.ParapetsHeight, building.ParapetsDepth,
                    building.ParapetsWidth, building.ParapetsWallTextureType);
        }

        private void CreateParapetsRoof(Polygon polygon, double baseHeight, double wallHeight, double wallDepth, double wallWidth, BuildingTextureType wallTextureType)
        {
            // With a width of 0 the inner footprint is a copy of the outline, so no cap is built
            // and the inner walls follow the outer edges.
            Polygon innerPolygon = polygon.Clone();
            if (wallWidth > 0.0)
            {
                innerPolygon = new BufferPolygon().AddBuffer(polygon, -wallWidth);
                BooleanOperator booleanOperator = new BooleanOperator(polygon, innerPolygon);
                foreach (Polygon ringPolygon in booleanOperator.AminusB)
                {
                    AddRoof(ringPolygon, baseHeight + wallHeight, wallTextureType);
                }
            }
            // Height 10, parapet height 1 and depth 0.8 give outer walls from 10 to 11, inner
            // walls from 10.2 to 11 that are flipped, and the roof at 10.2.
            AddWalls(polygon, baseHeight, baseHeight + wallHeight, wallTextureType, flip: false);
            AddWalls(innerPolygon, baseHeight + wallHeight - wallDepth, baseHeight + wallHeight, wallTextureType, flip: true);
            AddRoof(innerPolygon, baseHeight + wallHeight - wallDepth, BuildingTextureType.Roof);
        }
        private void AddWalls(Polygon polygon, double heightBottom, double heightTop,
                BuildingTextureType textureType, bool flip)
        {
            // Any type other than Wall uses the roof texture, and when that texture is null the
            // pieces are still built but left unmapped.
            BuildingTexture texture = (textureType == BuildingTextureType.Wall) ? WallTexture : RoofTexture;
            Polygon splitFootprint = WallGeometryUtils.SplitFootprintByMaximumLength(polygon, texture);
            for (int i = 0; i < splitFootprint.NumberOfVertices; i++)
            {
                // Each edge of the split footprint becomes one wall piece between the two heights.
                Polygon wallPolygon = WallGeometryUtils.ConstructWallPolygon(splitFootprint.GetEdge(i), heightBottom, heightTop);
                if (flip)
                {
                    wallPolygon.FlipPolygon();
                }
                if (texture != null)
                {
                    TextureMapperWall textureMapperWall = new TextureMapperWall([wallPolygon], texture);
                    // Each piece gets its own mapper and is mapped with the NoSemantics
                    // preference.
                    textureMapperWall.GenerateTextureMapping(WallGeometryUtils.ToTextureMappingMode(MappingPreference.NoSemantics));
                }
                // Pieces go to the wall or roof output by texture type, so roof-textured parapet
                // walls are added as roof polygons.
                if (textureType == BuildingTextureType.Wall)
                {
                    AddWallPolygon(wallPolygon);
                }
                else
                {
                    AddRoofPolygon(wallPolygon);
                }
            }
        }

        private void AddRoof(Polygon polygon, double height, BuildingTextureType textureType)
        {
            // Roof uses the roof texture and Wall uses the wall texture; any other type is added
            // unmapped, and every type is added as a roof polygon at the given height.
            if (textureType == BuildingTextureType.Roof)
            {
                if (RoofTexture != null)
                {
                    TextureMapperRoof.MapRoofTexture(polygon, RoofTexture);
                }
            }
            else if (textureType == BuildingTextureType.Wall && WallTexture != null)
            {
                TextureMapperRoof.MapRoofTexture(polygon, WallTexture);
            }
            foreach (Vector3D vertice in polygon.Vertices)
            {
                vertice.Z = height;
            }
            AddRoofPolygon(polygon);
        }
    }
}
