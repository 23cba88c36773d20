/*
 * Its parameter list matches OnLocationClicked, so a receiver's method can subscribe directly.
 */
namespace EvviRex.Interfaces.Events {
    public delegate void LocationClicked(double x, double y, double z, LocationType locationType);
}
