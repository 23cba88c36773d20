using System.Collections.Generic;

namespace EvviRex.Utils.FS
{
    /// <summary>
    /// Class for parsing Prepar3Ds "terrain_cache.cfg"
    /// </summary>
    public class TerrainCfg : CfgParser
    {
        /// <summary>
        /// The file is read and split into groups by CfgParser. This class only queries those
        /// groups.
        /// </summary>
        public TerrainCfg(string filename) : base(filename)
        {
        }

        /// <summary>
        /// Gets the dictionary of the "GUID" (as key, lowercase) and "NAME" (as value) 
        /// of all the texture groups of the terrain cfg file
        /// </summary>
        public Dictionary<string, string> GetGUIDNameDict()
        {
            // The result maps lowercase guid to name, so lookups must lowercase the key as well.
            Dictionary<string, string> list = new Dictionary<string, string>();
            foreach (var group in Groups)
            {
                // Only groups whose name starts with "texture." are considered. The match is case
                // sensitive.
                if (group.Name.StartsWith("texture."))
                {
                    CfgLine nameLine = group.FindLine("name");
                    CfgLine guidLine = group.FindLine("guid");
                    // Groups missing either a name or a guid line are skipped silently.
                    if (nameLine != null && guidLine != null)
                    {
                        // When guids repeat, the first group in file order wins. A later duplicate
                        // is ignored rather than throwing.
                        if (!list.ContainsKey(guidLine.Content.ToLower()))
                        {
                            list.Add(guidLine.Content.ToLower(), nameLine.Content);
                        }
                    }
                }
            }
            return list;
        }

    }
}
