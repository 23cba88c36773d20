/*
 * Declares a callback that receives a double progress value and an activity string.
 */
namespace EvviRex.Interfaces
{
    public interface ReceiveProgressMessage
    {
        void OnProgressMessage(double progress, string activity);
    }
}
