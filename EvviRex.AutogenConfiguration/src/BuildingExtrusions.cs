/*
 * Maps lowercase ids to friendly names for polyline building profiles and regionalization groups
 * in the Extrusions configuration.
 */
using EvviRex.Utils.FS;
using System.Collections.Generic;

namespace EvviRex.AutogenConfiguration
{
    public class BuildingExtrusions : SimPropAutogenConfiguration
    {
        public BuildingExtrusions(FsVersion version) : base(version, "Extrusions")
        {
        }

        public override Dictionary<string, string> GetObjectDictionary()
        {
            Dictionary<string, string> res = new();

            // Read first, so a profile keeps its name over a group sharing its id.
            ReadEntries(res, "PolylineBuildings", "PolylineBuildingProfile");
            ReadEntries(res, "PolylineBuildingGroups", "Regionalization");

            return res;
        }
    }
}
