/*
 * Retired step kept as a no-op: it passes the name CreateAGNLibObject to the deprecated base,
 * whose Process only logs a warning.
 */
using EvviRex.Autogen;
using EvviRex.LicenseHelper;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;

using EvviRex.Coordinates;
using EvviRex.Utils;
using EvviRex.Interfaces;
using EvviRex.FSUtils;
using EvviRex.ObjectWriter;
using EvviRex.ObjectConverter;

namespace EvviRex.scenProc.Steps
{
    class CreateAGNLibObj : DeprecatedStep
    {
        public CreateAGNLibObj() : base("CreateAGNLibObject") { }
    }
}
