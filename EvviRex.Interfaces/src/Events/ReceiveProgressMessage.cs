/*
 * Reports progress as a double with a text naming the current activity, through the
 * ProgressMessage event.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void ProgressMessage(double progress, string activity);

    public interface IReceiveProgressMessage
    {
        public void OnProgressMessage(double progress, string activity);
    }

    public interface ITransmitProgressMessage
    {
        public event ProgressMessage ProgressMessage;
    }
}
