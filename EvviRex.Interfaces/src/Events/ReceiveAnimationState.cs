/*
 * Broadcasts whether animation is running and its current time: a transmitter raises
 * AnimationStateChanged, and a receiver's handler has the matching signature.
 */
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Interfaces.Events
{
    public delegate void AnimationState(bool running, double time);

    public interface IReceiveAnimationState
    {
        public void OnAnimationStateChanged(bool running, double time);
    }

    public interface ITransmitAnimationState
    {
        public event AnimationState AnimationStateChanged;
    }
}
