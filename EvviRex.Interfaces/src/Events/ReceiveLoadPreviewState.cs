/*
 * Reports a preview loading flag through the LoadPreviewState event to receivers'
 * OnLoadPreviewState.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void LoadPreviewState(bool loading);

    public interface IReceiveLoadPreviewState
    {
        public void OnLoadPreviewState(bool loading);
    }

    public interface ITransmitLoadPreviewState
    {
        public event LoadPreviewState LoadPreviewState;
    }
}
