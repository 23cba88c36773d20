/*
 * Contract for senders of ExportFinished, letting listeners subscribe without the concrete type.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitExportFinished
    {
        event ExportFinished ExportFinished;
    }
}
