/*
 * Declares one SelectedNodeChanged event, so listeners need no concrete sender type.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitSelectedNodeChanged
    {
        event SelectedNodeChanged SelectedNodeChanged;
    }
}
