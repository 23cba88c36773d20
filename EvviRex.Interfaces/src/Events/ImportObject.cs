/*
 * Its parameter list matches OnImportObject, so a receiver's method can subscribe directly.
 */
namespace EvviRex.Interfaces.Events {
    public delegate void ImportObject(string filename);
}
