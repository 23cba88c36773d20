using System.Collections.Generic;

namespace EvviRex.Interfaces
{
    /// <summary>
    /// The list of flags marks which scenery entries to export.
    /// </summary>
    public delegate void ExportScenery(string filename, ShortFormat type, List<bool> exportList);

    public interface ITransmitExportScenery
    {
        event ExportScenery ExportScenery;
    }
}
