/*
 * Texture settings an element carries for its walls and roof: a configuration, a group and a
 * preferred index for each, plus copying them from another element.
 */
namespace EvviRex.Object.Building;

public interface TexturedBuildingElement
{
    string WallTextureConfiguration { get; set; }
    string WallTextureGroup { get; set; }
    int WallTexturePreferredIndex { get; set; }

    string RoofTextureConfiguration { get; set; }
    string RoofTextureGroup { get; set; }
    int RoofTexturePreferredIndex { get; set; }
    public void CopyTextureSettingsFrom(TexturedBuildingElement fromElement);
}
