/*
 * Declares a callback that receives a file name string through OnImportObject.
 */
namespace EvviRex.Interfaces
{
    public interface ReceiveImportObject
    {
        void OnImportObject(string filename);
    }
}
