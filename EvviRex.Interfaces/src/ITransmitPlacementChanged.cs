/*
 * Declares a single PlacementChanged event that listeners can attach handlers to.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitPlacementChanged
    {
        event PlacementChanged PlacementChanged;
    }
}
