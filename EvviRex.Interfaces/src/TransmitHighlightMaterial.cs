/*
 * Requires implementers to expose a HighlightMaterialChanged event, of delegate type
 * HighlightMaterial, for subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitHighlightMaterial
    {
        event HighlightMaterial HighlightMaterialChanged;
    }
}
