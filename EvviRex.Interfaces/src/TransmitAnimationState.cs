/*
 * Requires implementers to expose an AnimationStateChanged event, of delegate type AnimationState,
 * for subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitAnimationState
    {
        event AnimationState AnimationStateChanged;
    }
}
