/*
 * Implementers expose HighlightMaterialChanged, a single event typed by the HighlightMaterial
 * delegate.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitHighlightMaterial
    {
        event HighlightMaterial HighlightMaterialChanged;
    }
}
