/*
 * Requires implementers to expose an EventLogMessage event, of delegate type EventLogMessage, for
 * subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitEventLogMessage
    {
        event EventLogMessage EventLogMessage;
    }
}
