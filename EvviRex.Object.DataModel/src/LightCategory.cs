/*
 * Gives light categories the fixed numbers 0 to 8, with None as 0.
 */
namespace EvviRex.Object.DataModel;

public enum LightCategory
{
    None = 0,
    Beacon = 1,
    Wing = 2,
    Logo = 3,
    Taxi = 4,
    Nav = 5,
    Landing = 6,
    Strobe = 7,
    Reco = 8
}
