/*
 * Reads an object model from a file and returns it as dynamic.
 */
namespace EvviRex.Interfaces.Interfaces
{
    public interface IAllObjectReader
    {
        dynamic ReadObject(string filename);
    }
}
