/*
 * Retired step that names ExportTSC as its replacement; running it only logs a warning.
 */
using System.Windows.Forms;
using EvviRex.Autogen;
using EvviRex.LicenseHelper;
using EvviRex.scenProc.DataModel;

using EvviRex.Geometry;
using EvviRex.Coordinates;

namespace EvviRex.scenProc.Steps
{
    public class ExportTOC : DeprecatedStep
    {
        public ExportTOC() : base("ExportTSC") { }

    }
}
