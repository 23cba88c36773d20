/*
 * Requests an object export: the ExportObject event hands one ExporterParametersObject to
 * receivers' OnExportObject, whose signature matches the delegate.
 */
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Interfaces.Events
{
    public delegate void ExportObject(ExporterParametersObject objectExporterParameters);

    public interface IReceiveExportObject
    {
        public void OnExportObject(ExporterParametersObject objectExporterParameters);
    }

    public interface ITransmitExportObject
    {
        public event ExportObject ExportObject;
    }
}
