/*
 * Retired step that names ExportAGN as its replacement. It adds no members, so running it only
 * raises the deprecated base's warning and leaves the cells untouched.
 */
using Emgu.CV;
using Emgu.CV.Structure;

using EvviRex.LicenseHelper;
using EvviRex.GeometryTools;
using EvviRex.Coordinates;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;
using EvviRex.FSUtils;
using EvviRex.Utils;

using EvviRex.Autogen;
using EvviRex.ObjectWriter;
using EvviRex.Winter;
using EvviRex.ObjectConverter;
using EvviRex.Interfaces;
using EvviRex.Geometry;

namespace EvviRex.scenProc.Steps
{
    public class WriteAGNFiles : DeprecatedStep
    {
        public WriteAGNFiles() : base("ExportAGN") { }
    }
}
