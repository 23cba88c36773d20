namespace EvviRex.Interfaces
{
    /// <summary>
    /// Carries no data; listeners query the renderer for its state.
    /// </summary>
    public delegate void RendererStateChanged();

    public interface ITransmitRendererStateChanged
    {
        event RendererStateChanged RendererStateChanged;
    }
}
