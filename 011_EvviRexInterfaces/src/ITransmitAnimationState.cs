namespace EvviRex.Interfaces
{
    /// <summary>
    /// Carries the animation state as a bare integer.
    /// </summary>
    public delegate void AnimationState(int state);

    public interface ITransmitAnimationState
    {
        event AnimationState AnimationStateChanged;
    }
}
