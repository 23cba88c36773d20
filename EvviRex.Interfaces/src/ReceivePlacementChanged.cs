/*
 * Declares a callback that receives an ObjectPlacement together with the sender object.
 */
using EvviRex.ObjectModel3D;
namespace EvviRex.Interfaces
{
    public interface ReceivePlacementChanged
    {
        void OnPlacementChanged(ObjectPlacement placement, object sender);
    }
}
