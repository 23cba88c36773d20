/*
 * Requires implementers to expose an ObjectChanged event, of delegate type ObjectChanged, for
 * subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitObjectChanged
    {
        event ObjectChanged ObjectChanged;
    }
}
