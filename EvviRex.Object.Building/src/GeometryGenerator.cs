/*
 * Base for building part generators. Subclasses load textures, then pass wall and roof polygons
 * here; each polygon is stored with its computed normal, triangulated, and appended to
 * WallTriangles or RoofTriangles. WallTexture and RoofTexture feed both the subclasses' texture
 * mapping and the materials from GetWallMaterial and GetRoofMaterial, so LoadTextures must run
 * before either.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Building;

public abstract class GeometryGenerator
{
    public List<Triangle> WallTriangles { get; } = [];
    public List<Triangle> RoofTriangles { get; } = [];

    protected BuildingTexture WallTexture;
    protected BuildingTexture RoofTexture;

    protected void AddWallPolygon(Polygon polygon)
    {
        polygon.SetNormal(polygon.GetNormal());
        WallTriangles.AddRange(Triangulator.TriangulatePolygon(polygon, out _));
    }

    protected void AddWallPolygons(Polygon[] polygons)
    {
        foreach (var polygon in polygons)
        {
            AddWallPolygon(polygon);
        }
    }

    protected void AddRoofPolygon(Polygon polygon)
    {
        polygon.SetNormal(polygon.GetNormal());
        RoofTriangles.AddRange(Triangulator.TriangulatePolygon(polygon, out _));
    }

    protected void AddRoofPolygons(Polygon[] polygons)
    {
        foreach (var roofPolygon in polygons)
        {
            AddRoofPolygon(roofPolygon);
        }
    }

    /// <summary>
    /// Both textures are reset to null first, so an element without a configuration leaves them
    /// null and the mapping and material steps skip them.
    /// </summary>
    protected void LoadTextures(TexturedBuildingElement texturedElement, string overwriteRoofGroup = "")
    {
        WallTexture = null;
        if (!string.IsNullOrEmpty(texturedElement.WallTextureConfiguration))
        {
            var wallTextureConfiguration = TextureConfiguration.Load(texturedElement.WallTextureConfiguration);
            // An index of -1 means no texture has been chosen yet. A random index from the group
            // is written back onto the element, so later loads of the same element pick the same
            // texture.
            if (texturedElement.WallTexturePreferredIndex == -1)
            {
                texturedElement.WallTexturePreferredIndex = wallTextureConfiguration.GetRandomIndex(texturedElement.WallTextureGroup);
            }
            WallTexture = wallTextureConfiguration.GetTexture(texturedElement.WallTextureGroup, texturedElement.WallTexturePreferredIndex);
        }

        RoofTexture = null;
        if (!string.IsNullOrEmpty(texturedElement.RoofTextureConfiguration))
        {
            var roofTextureConfiguration = TextureConfiguration.Load(texturedElement.RoofTextureConfiguration);
            if (texturedElement.RoofTexturePreferredIndex == -1)
            {
                texturedElement.RoofTexturePreferredIndex = roofTextureConfiguration.GetRandomIndex(texturedElement.RoofTextureGroup);
            }
            // A non-empty override group that exists in the roof configuration wins over the
            // element's group and preferred index, though the element still gets its roof index
            // stored.
            if (overwriteRoofGroup != string.Empty && roofTextureConfiguration.HasGroup(overwriteRoofGroup))
            {
                RoofTexture = roofTextureConfiguration.GetTexture(overwriteRoofGroup, -1);
            }
            else
            {
                RoofTexture = roofTextureConfiguration.GetTexture(texturedElement.RoofTextureGroup, texturedElement.RoofTexturePreferredIndex);
            }
        }
    }

    public Material GetWallMaterial()
    {
        return GetMaterial(WallTexture);
    }

    public Material GetRoofMaterial()
    {
        return GetMaterial(RoofTexture);
    }

    /// <summary>
    /// Starts from a white material with zero specular power, which a null texture leaves as is.
    /// Otherwise the PBR settings are copied, and each texture path is copied only when it is
    /// non-empty.
    /// </summary>
    private static Material GetMaterial(BuildingTexture texture)
    {
        var color = new Color(1.0, 1.0, 1.0);
        var material = new Material(color, color)
        {
            SpecularPower = 0.0,
        };

        if (texture != null)
        {
            material.IsPbrMaterial = texture.UsePbrMaterial;
            material.Metallic = texture.Metallic;
            material.MetallicHasOcclusion = texture.MetallicHasOcclusion;
            material.MetallicHasReflectance = texture.MetallicHasReflectance;
            material.UseEmissiveMapAlphaAsHeatMap = texture.UseEmissiveMapAlphaAsHeatMap;
            material.Smoothness = texture.Smoothness;
        }

        if (!string.IsNullOrEmpty(texture?.DiffuseTexture))
        {
            material.DiffuseTexture = texture.DiffuseTexture;
        }
        if (!string.IsNullOrEmpty(texture?.EmissiveTexture))
        {
            material.EmissiveTexture = texture.EmissiveTexture;
        }
        if (!string.IsNullOrEmpty(texture?.NormalTexture))
        {
            material.NormalTexture = texture.NormalTexture;
        }
        if (!string.IsNullOrEmpty(texture?.MetalSmoothAoTexture))
        {
            material.MetallicSmoothAoTexture = texture.MetalSmoothAoTexture;
        }

        return material;
    }
}
