using System.Collections.Generic;

namespace EvviRex.Interfaces
{
    /// <summary>
    /// asynchronous defaults to true. A default value is compiled into each caller, so a change to
    /// it takes effect only after the callers are rebuilt.
    /// </summary>
    public interface IAllObjectWriter
    {
        /// <summary>
        /// Passes the object model to the choosen writer by index
        /// </summary>
        /// <param name="objectModel">the object model to write</param>
        /// <param name="filename">the final filename</param>
        /// <param name="format">A shortformat object to identify the writer</param>
        void Write(object objectModel, string filename, ShortFormat format, bool asynchronous = true);

        /// <summary>
        /// Gets the available writers from all plugins dynamically
        /// </summary>
        /// <returns>A list of shortformat objects, for selecting the writer</returns>
        List<ShortFormat> GetShortFormats();

        /// <summary>
        /// Gets the index of the available writers by a description
        /// </summary>
        /// <param name="description">the description of the writer</param>
        /// <returns>The index to identify the specific writer</returns>
        int GetIndexOf(string description);
    }

    /// <summary>
    /// Same contract as IAllObjectWriter, but for sceneries; the two interfaces share no base type.
    /// </summary>
    public interface IAllSceneryWriter
    {
        ///<inheritdoc/>
        void Write(object scenery, string filename, ShortFormat format, bool asynchronous = true);

        ///<inheritdoc/>
        List<ShortFormat> GetShortFormats();

        ///<inheritdoc/>
        int GetIndexOf(string description);
    }

}
