/*
 * Declares a callback that receives one ExporterParametersObject through OnExportObject.
 */
namespace EvviRex.Interfaces
{
    public interface ReceiveExportObject
    {
        void OnExportObject(ExporterParametersObject filename);
    }
}
