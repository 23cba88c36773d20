/*
 * Asks receivers to import objects from a sequence of file names, given as any IEnumerable of
 * string.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void ImportObjects(IEnumerable<string> filenames);

    public interface IReceiveImportObjects
    {
        public void OnImportObjects(IEnumerable<string> filename);
    }

    public interface ITransmitImportObjects
    {
        public event ImportObjects ImportObjects;
    }
}
