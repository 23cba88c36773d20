/*
 * Delivers event log messages as a List of EventLogMessage, so one raise can report several
 * entries; EventLogLevel lists the severities None, Information, Warning and Error.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void EventLogMessages(List<EventLogMessage> logMessages);

    public interface IReceiveEventLogMessages
    {
        public void OnEventLogMessages(List<EventLogMessage> logMessages);
    }

    public interface ITransmitEventLogMessages
    {
        public event EventLogMessages EventLogMessages;
    }

    public enum EventLogLevel
    {
        None,
        Information,
        Warning,
        Error,
    }
}
