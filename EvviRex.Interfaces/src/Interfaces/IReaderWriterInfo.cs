/*
 * Describes the formats a reader or writer handles: descriptions, extensions, ShortFormat values,
 * combined description and extension strings, and one filter string.
 */
using System.Collections.Generic;

namespace EvviRex.Interfaces.Interfaces
{
    public interface IReaderWriterInfo
    {
        List<string> GetDescriptions();

        List<string> GetExtensions();

        List<ShortFormat> GetShortFormats();

        List<string> GetDescriptionExtensionStrings();

        string GetFilterString();
    }
}
