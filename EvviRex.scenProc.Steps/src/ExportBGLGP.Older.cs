/*
 * Retired step that hands the literal None to the deprecated base as its replacement name; running
 * it only logs a warning.
 */
using EvviRex.Autogen;
using EvviRex.LicenseHelper;
using EvviRex.scenProc.DataModel;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Utils;

using Emgu.CV;
using Emgu.CV.Structure;
using EvviRex.GeometryTools;
using EvviRex.ObjectWriter;
using EvviRex.Interfaces;
using EvviRex.ObjectConverter;

namespace EvviRex.scenProc.Steps
{
    public class ExportBGLGP : DeprecatedStep
    {
        public ExportBGLGP() : base("None") { }

    }
}
