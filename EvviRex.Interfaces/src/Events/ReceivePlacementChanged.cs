/*
 * Broadcasts a changed placement, typed dynamic so its members bind at run time, together with the
 * object that raised it.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void PlacementChanged(dynamic placement, object sender);

    public interface IReceivePlacementChanged
    {
        public void OnPlacementChanged(dynamic placement, object sender);
    }

    public interface ITransmitPlacementChanged
    {
        public event PlacementChanged PlacementChanged;
    }
}
