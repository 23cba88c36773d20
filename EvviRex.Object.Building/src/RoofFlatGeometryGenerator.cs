/*
 * Builds a flat roof by texturing the polygon, setting every vertex to one height and adding it as
 * a roof polygon, changing the polygon in place.
 */
using EvviRex.Geometry;

namespace EvviRex.Object.Building
{
    public class RoofFlatGeometryGenerator : GeometryGenerator
    {
        public void CreateFlatRoof(BuildingPolygon building)
        {
            LoadTextures(building);
            CreateFlatRoof(building, building.Height);
        }

        protected void CreateFlatRoof(Polygon polygon, double height)
        {
            // The roof texture is mapped before Z is set, and mapping is skipped when RoofTexture
            // is null.
            if (RoofTexture != null)
            {
                TextureMapperRoof.MapRoofTexture(polygon, RoofTexture);
            }
            foreach (Vector3D vertice in polygon.Vertices)
            {
                vertice.Z = height;
            }
            AddRoofPolygon(polygon);
        }
    }
}
