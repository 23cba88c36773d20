/*
 * Implementers expose one ProgressMessage event whose handlers match that delegate.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitProgressMessage
    {
        event ProgressMessage ProgressMessage;
    }
}
