/*
 * Requests a scenery export in the same way as object export, passing an ExporterParametersScenery
 * through the ExportScenery event to OnExportScenery.
 */
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Interfaces.Events
{
    public delegate void ExportScenery(ExporterParametersScenery sceneryExporterParameters);

    public interface IReceiveExportScenery
    {
        public void OnExportScenery(ExporterParametersScenery sceneryExporterParameters);
    }

    public interface ITransmitExportScenery
    {
        public event ExportScenery ExportScenery;
    }
}
