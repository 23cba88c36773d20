/*
 * Event contract for passing a list of folders to include in texture searches.
 */
using System.Collections.Generic;

namespace EvviRex.Interfaces
{
    public delegate void IncludeTextureSearchPath(List<string> folders);

    public interface ITransmitIncludeTextureSearchPath
    {
        event IncludeTextureSearchPath IncludeTextureSearchPath;
    }
}
