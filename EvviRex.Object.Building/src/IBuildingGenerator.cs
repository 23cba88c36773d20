/*
 * Contract for any generator that turns a BuildingDefinition into an ObjectModel.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Building
{
    public interface IBuildingGenerator
    {
        ObjectModel CreateBuilding(BuildingDefinition buildingDefinition);
    }
}
