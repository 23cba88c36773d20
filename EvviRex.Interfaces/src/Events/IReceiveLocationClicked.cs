/*
 * Defines the callback that receives a clicked point's x, y, z coordinates and location type.
 */
namespace EvviRex.Interfaces.Events {
    public interface IReceiveLocationClicked {
        void OnLocationClicked(double x, double y, double z, LocationType locationType);
    }
}
