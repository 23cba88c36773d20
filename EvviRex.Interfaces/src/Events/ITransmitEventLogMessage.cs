/*
 * Declares the event through which a component publishes event log messages to subscribers.
 */
namespace EvviRex.Interfaces.Events {
    public interface ITransmitEventLogMessage {
        event EventLogMessage EventLogMessage;
    }
}
