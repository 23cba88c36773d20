/*
 * Base for tile objects: a GUID plus a Parse factory that takes text tokens.
 */
using System;

namespace EvviRex.Autogen
{
    public abstract class AGNObject
    {
        public Guid GUID { get; set; }
        public abstract AGNObject Parse(string[] elem);
    }
}
