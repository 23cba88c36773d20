/*
 * Requires implementers to expose an ImportObject event, of delegate type ImportObject, for
 * subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitImportObject
    {
        event ImportObject ImportObject;
    }
}
