/*
 * Maps lowercase ids to friendly names for vector placement entries, read from the same Extrusions
 * configuration that the extrusion readers each load for themselves.
 */
using EvviRex.Utils.FS;
using System.Collections.Generic;

namespace EvviRex.AutogenConfiguration
{
    public class BridgeVectorPlacement : SimPropAutogenConfiguration
    {
        public BridgeVectorPlacement(FsVersion version) : base(version, "Extrusions")
        {
        }

        public override Dictionary<string, string> GetObjectDictionary()
        {
            Dictionary<string, string> res = new();

            ReadEntries(res, "VectorPlacements", "VectorPlacement");

            return res;
        }
    }
}
