/*
 * Requires implementers to expose an ExportObject event, of delegate type ExportObject, for
 * subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitExportObject
    {
        event ExportObject ExportObject;
    }
}
