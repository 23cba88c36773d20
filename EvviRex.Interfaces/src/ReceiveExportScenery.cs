/*
 * Declares a callback that receives one ExporterParametersScenery through OnExportScenery.
 */
namespace EvviRex.Interfaces
{
    public interface ReceiveExportScenery
    {
        void OnExportScenery(ExporterParametersScenery filename);
    }
}
