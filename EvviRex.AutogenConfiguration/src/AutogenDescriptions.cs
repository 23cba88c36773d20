/*
 * Maps lowercase ids to friendly names from the AutogenDescriptions configuration, merging
 * grouping and seasonal model entries.
 */
using EvviRex.Utils.FS;
using System.Collections.Generic;

namespace EvviRex.AutogenConfiguration
{
    public class AutogenDescriptions : SimPropAutogenConfiguration
    {
        public AutogenDescriptions(FsVersion version) : base(version, "AutogenDescriptions")
        {
        }

        public override Dictionary<string, string> GetObjectDictionary()
        {
            Dictionary<string, string> res = new();

            // Read first, so a grouping's name wins when a model entry repeats its id.
            ReadEntries(res, "AutogenGroupings", "Grouping");
            ReadEntries(res, "SeasonalModels", "ModelEntry");

            return res;
        }
    }
}
