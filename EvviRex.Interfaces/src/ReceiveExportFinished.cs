/*
 * Declares OnExportFinished, a callback with no parameters and no return value.
 */
namespace EvviRex.Interfaces
{
    public interface ReceiveExportFinished
    {
        void OnExportFinished();
    }
}
