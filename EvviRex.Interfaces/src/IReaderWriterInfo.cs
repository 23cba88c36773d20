/*
 * Contract exposing the descriptions, extensions, short formats and filter string of available
 * formats, plus finding a format's index by its description.
 */
using System.Collections.Generic;

namespace EvviRex.Interfaces
{
    public interface IReaderWriterInfo
    {

        List<string> GetDescriptions();
        List<string> GetExtensions();
        List<ShortFormat> GetShortFormats();
        List<string> GetDescriptionExtensionStrings();
        string GetFilterString();
        int GetIndexOf(string description);
    }
}
