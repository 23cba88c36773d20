/*
 * Event contract reporting a preview loading state as a boolean flag.
 */
namespace EvviRex.Interfaces
{
    public delegate void LoadPreviewState(bool loading);

    public interface ITransmitLoadPreviewState
    {
        event LoadPreviewState LoadPreviewState;
    }
}
