/*
 * Declares a single ExportObject event that implementers raise for subscribed handlers.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitExportObject
    {
        event ExportObject ExportObject;
    }
}
