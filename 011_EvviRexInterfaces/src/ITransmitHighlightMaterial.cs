namespace EvviRex.Interfaces
{
    /// <summary>
    /// The flag switches the highlight on the given shape on or off.
    /// </summary>
    public delegate void HighlightMaterial(AbstractShape shape, bool enable);

    public interface ITransmitHighlightMaterial
    {
        event HighlightMaterial HighlightMaterialChanged;
    }
}
