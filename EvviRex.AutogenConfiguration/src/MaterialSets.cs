/*
 * Maps lowercase ids to friendly names for material sets and their groupings in the Materials
 * configuration.
 */
using EvviRex.Utils.FS;
using System.Collections.Generic;

namespace EvviRex.AutogenConfiguration
{
    public class MaterialSets : SimPropAutogenConfiguration
    {
        public MaterialSets(FsVersion version) : base(version, "Materials")
        {
        }

        public override Dictionary<string, string> GetObjectDictionary()
        {
            Dictionary<string, string> res = new();

            // Read first, so a material set wins over a grouping with the same id.
            ReadEntries(res, "MaterialSets", "MaterialSet");
            ReadEntries(res, "MaterialSetGroupings", "Grouping");

            return res;
        }
    }
}
