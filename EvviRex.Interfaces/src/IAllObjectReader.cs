namespace EvviRex.Interfaces
{
    /// <summary>
    /// Returns an untyped object model; callers cast it to the model type they expect.
    /// </summary>
    public interface IAllObjectReader
    {
        /// <summary>
        /// Reads the objects with all known readers via plugins
        /// </summary>
        /// <param name="filename">Filename to read</param>
        /// <returns>An DBZoom object model</returns>
        object ReadObject(string filename);
    }

}
