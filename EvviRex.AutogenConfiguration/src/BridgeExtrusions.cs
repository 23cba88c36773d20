/*
 * Maps lowercase ids to friendly names for the extrusion entries of the Extrusions configuration,
 * returning an empty map when that configuration did not load.
 */
using EvviRex.Utils.FS;
using System.Collections.Generic;

namespace EvviRex.AutogenConfiguration
{
    public class BridgeExtrusions : SimPropAutogenConfiguration
    {
        public BridgeExtrusions(FsVersion version) : base(version, "Extrusions")
        {
        }

        public override Dictionary<string, string> GetObjectDictionary()
        {
            Dictionary<string, string> res = new();

            ReadEntries(res, "EXtrusions", "Extrusion");

            return res;
        }
    }
}
