/*
 * Retired step whose replacement is ImportOGR; its inherited Process only raises the deprecation
 * warning and imports nothing.
 */
using Emgu.CV;
using EvviRex.Geometry;
using EvviRex.LicenseHelper;
using EvviRex.Autogen;
using EvviRex.Coordinates;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;
using EvviRex.ShapeLibraryAccess;
using EvviRex.Interfaces;

namespace EvviRex.scenProc.Steps
{
    public class ImportOSM : DeprecatedStep
    {
        public ImportOSM() : base("ImportOGR") { }

    }
}
