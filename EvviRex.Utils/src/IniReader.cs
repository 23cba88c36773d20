namespace EvviRex.Utils
{
    /// <summary>
    /// Reads one [SECTION] of an ini file. Lines starting with ';' or '#' are comments; a missing
    /// file or section reads as empty, as Windows' profile functions do.
    /// </summary>
    public static class IniReader
    {
        /// <summary>
        /// key=value lines of the section; with reverse the value becomes the key. A repeated key
        /// keeps its last value.
        /// </summary>
        public static Dictionary<string, string> ReadSectionDictionary(string filename, string section, bool reverse = false)
        {
            var dictionary = new Dictionary<string, string>();
            foreach (string line in ReadSectionValues(filename, section))
            {
                int split = line.IndexOf('=');
                if (split < 0)
                {
                    continue;
                }
                string key = line.Substring(0, split).Trim();
                string value = line.Substring(split + 1).Trim();
                if (reverse)
                {
                    dictionary[value] = key;
                }
                else
                {
                    dictionary[key] = value;
                }
            }
            return dictionary;
        }

        /// <summary>
        /// The trimmed, non-empty, non-comment lines of the section.
        /// </summary>
        public static List<string> ReadSectionValues(string filename, string section)
        {
            var values = new List<string>();
            if (!File.Exists(filename))
            {
                return values;
            }

            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(filename))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection)
                {
                    values.Add(line);
                }
            }
            return values;
        }
    }
}
