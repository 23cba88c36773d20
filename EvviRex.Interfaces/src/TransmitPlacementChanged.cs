/*
 * Requires implementers to expose a PlacementChanged event, of delegate type PlacementChanged, for
 * subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitPlacementChanged
    {
        event PlacementChanged PlacementChanged;
    }
}
