/*
 * Lets any implementer offer subscribers a single AnimationStateChanged event to handle.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitAnimationState
    {
        event AnimationState AnimationStateChanged;
    }
}
