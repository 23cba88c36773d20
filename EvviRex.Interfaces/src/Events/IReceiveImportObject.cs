/*
 * Defines the callback that receives one filename from an import-object notification.
 */
namespace EvviRex.Interfaces.Events {
    public interface IReceiveImportObject {
        void OnImportObject(string filename);
    }
}
