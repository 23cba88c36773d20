/*
 * Broadcasts the current node selection as a list of dynamic nodes, together with a highlight flag
 * and the sender, to OnSelectedNodesChanged receivers.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void SelectedNodesChanged(List<dynamic> nodes, bool highlight, object sender);

    public interface IReceiveSelectedNodesChanged
    {
        public void OnSelectedNodesChanged(List<dynamic> nodes, bool highlight, object sender);
    }

    public interface ITransmitSelectedNodesChanged
    {
        public event SelectedNodesChanged SelectedNodesChanged;
    }
}
