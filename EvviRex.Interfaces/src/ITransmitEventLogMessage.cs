/*
 * Implementers expose one EventLogMessage event whose handlers match that delegate type.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitEventLogMessage
    {
        event EventLogMessage EventLogMessage;
    }
}
