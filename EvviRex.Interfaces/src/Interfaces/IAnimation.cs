namespace EvviRex.Interfaces.Interfaces
{
    /// <summary>
    /// Marks an animation, so renderer state can be kept per animation without knowing its type.
    /// </summary>
    public interface IAnimation
    {
    }
}
