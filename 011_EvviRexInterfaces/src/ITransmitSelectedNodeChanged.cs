namespace EvviRex.Interfaces
{
    /// <summary>
    /// Identifies the selected node by its index, not by reference.
    /// </summary>
    public delegate void SelectedNodeChanged(int nodeIndex);

    public interface ITransmitSelectedNodeChanged
    {
        event SelectedNodeChanged SelectedNodeChanged;
    }
}
