namespace EvviRex.Interfaces
{
    /// <summary>
    /// Placement and sender are untyped, so listeners must cast them.
    /// </summary>
    public delegate void PlacementChanged(object placement, object sender);

    public interface ITransmitPlacementChanged
    {
        event PlacementChanged PlacementChanged;
    }
}
