/*
 * Common contract for readers that map autogen object identifiers to display names.
 */
using System.Collections.Generic;

namespace EvviRex.AutogenConfiguration
{
    public interface IBaseAutogenConfiguration
    {
        Dictionary<string, string> GetObjectDictionary();
    }
}
