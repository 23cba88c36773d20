/*
 * Signals that an export has finished; the event carries no data at all.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void ExportFinished();

    public interface IReceiveExportFinished
    {
        public void OnExportFinished();
    }

    public interface ITransmitExportFinished
    {
        public event ExportFinished ExportFinished;
    }
}
