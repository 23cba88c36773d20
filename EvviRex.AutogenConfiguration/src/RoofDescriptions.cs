/*
 * Maps lowercase ids to friendly names for roof entries and roof groups in the RoofDescriptions
 * configuration.
 */
using EvviRex.Utils.FS;
using System.Collections.Generic;

namespace EvviRex.AutogenConfiguration
{
    public class RoofDescriptions : SimPropAutogenConfiguration
    {
        public RoofDescriptions(FsVersion version) : base(version, "RoofDescriptions")
        {
        }

        public override Dictionary<string, string> GetObjectDictionary()
        {
            Dictionary<string, string> res = new();

            // Roof entries are read first and keep their name when a group repeats the id.
            ReadEntries(res, "BuildingRoofs", "RoofEntry");
            ReadEntries(res, "BuildingRoofGroups", "Grouping");

            return res;
        }
    }
}
