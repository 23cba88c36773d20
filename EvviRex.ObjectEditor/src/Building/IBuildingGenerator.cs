/*
 * Contract for building a model from a footprint polygon, roof type, height and slope, plus an
 * optional footprint change and textures.
 */
using EvviRex.Geometry;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor.Building
{
    public interface IBuildingGenerator
    {
        ObjectModel CreateBuilding(Polygon footprint, RoofType roofType, double height, double slope, FootprintModification footprintMod = FootprintModification.None, Texture wallTexture = null, Texture roofTexture = null);
    }
}
