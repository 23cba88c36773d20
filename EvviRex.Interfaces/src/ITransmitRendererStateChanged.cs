/*
 * Contract offering a RendererStateChanged event to any code holding this interface.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitRendererStateChanged
    {
        event RendererStateChanged RendererStateChanged;
    }
}
