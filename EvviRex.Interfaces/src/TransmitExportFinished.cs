/*
 * Requires implementers to expose an ExportFinished event, of delegate type ExportFinished, for
 * subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitExportFinished
    {
        event ExportFinished ExportFinished;
    }
}
