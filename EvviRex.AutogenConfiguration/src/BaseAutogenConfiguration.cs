/*
 * Defines one contract: implementers return their values as string-to-string pairs.
 */
using System.Collections.Generic;

namespace EvviRex.AutogenConfiguration
{
    public interface BaseAutogenConfiguration
    {
        Dictionary<string, string> GetObjectDictionary();
    }
}
