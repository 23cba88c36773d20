/*
 * Base for texture mapping strategies, each finding where a requested rectangle fits in one
 * texture.
 */
using EvviRex.Geometry;

namespace EvviRex.Object.Building;

public abstract class MappingFinder : MappingFinderUtils
{
    protected MappingFinder(BuildingTexture texture) : base(texture)
    {

    }

    public abstract ResultingMapping FindMapping(RequestedMapping requestedMapping);
}
