/*
 * Requires implementers to expose a ProgressMessage event, of delegate type ProgressMessage, for
 * subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitProgressMessage
    {
        event ProgressMessage ProgressMessage;
    }
}
