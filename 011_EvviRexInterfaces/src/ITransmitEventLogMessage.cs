namespace EvviRex.Interfaces
{
    /// <summary>
    /// Forwards one log entry to whichever part shows the log.
    /// </summary>
    public delegate void EventLogMessage(EventLogData msg);

    public interface ITransmitEventLogMessage
    {
        event EventLogMessage EventLogMessage;
    }
}
