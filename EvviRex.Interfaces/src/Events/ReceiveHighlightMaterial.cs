/*
 * Announces which materials to highlight as two untyped lists, mats and secMats, so receivers cast
 * each entry to use it.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void HighlightMaterial(List<object> mats, List<object> secMats);

    public interface IReceiveHighlightMaterial
    {
        public void OnHighlightMaterialChanged(List<object> mats, List<object> secMats);
    }

    public interface ITransmitHighlightMaterial
    {
        public event HighlightMaterial HighlightMaterialChanged;
    }
}
