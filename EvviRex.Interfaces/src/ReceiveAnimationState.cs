/*
 * Declares a callback that receives a running flag and a double time value.
 */
namespace EvviRex.Interfaces
{
    public interface ReceiveAnimationState
    {
        void OnAnimationStateChanged(bool running, double time);
    }
}
