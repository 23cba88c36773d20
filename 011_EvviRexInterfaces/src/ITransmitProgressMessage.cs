namespace EvviRex.Interfaces
{
    /// <summary>
    /// Carries the progress value alongside a text naming the current activity.
    /// </summary>
    public delegate void ProgressMessage(double progress, string activity);

    public interface ITransmitProgressMessage
    {
        event ProgressMessage ProgressMessage;
    }
}
