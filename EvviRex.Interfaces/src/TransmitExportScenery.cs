/*
 * Requires implementers to expose an ExportScenery event, of delegate type ExportScenery, for
 * subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitExportScenery
    {
        event ExportScenery ExportScenery;
    }
}
