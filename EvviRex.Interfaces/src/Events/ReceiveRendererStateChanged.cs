/*
 * Signals that renderer state changed without carrying any data, so receivers read the new state
 * elsewhere.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void RendererStateChanged();

    public interface IReceiveRendererStateChanged
    {
        public void OnRendererStateChanged();
    }

    public interface ITransmitRendererStateChanged
    {
        public event RendererStateChanged RendererStateChanged;
    }
}
