/*
 * Declares one ExportScenery event, so code can subscribe through this interface alone.
 */
using System.Collections.Generic;

namespace EvviRex.Interfaces
{
    public interface ITransmitExportScenery
    {
        event ExportScenery ExportScenery;
    }
}
