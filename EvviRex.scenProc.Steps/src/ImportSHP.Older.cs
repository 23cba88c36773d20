/*
 * Retired step pointing to ImportOGR as its replacement; running it only logs the deprecated
 * base's warning.
 */
using Emgu.CV;
using EvviRex.LicenseHelper;
using EvviRex.Autogen;
using EvviRex.Coordinates;
using EvviRex.scenProc.DataModel;
using EvviRex.Geometry;
using EvviRex.Utils;
using EvviRex.Interfaces;
using EvviRex.FSUtils;

namespace EvviRex.scenProc.Steps
{
    public class ImportSHP : DeprecatedStep
    {
        public ImportSHP() : base("ImportOGR") { }
    }
}
