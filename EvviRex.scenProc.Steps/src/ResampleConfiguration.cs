using EvviRex.Utils;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Represents a configuration for resampling terrain data.
    /// </summary>
    public class ResampleConfiguration
    {
        readonly List<ResampleSection> sections;

        /// <summary>
        /// Creates a new configuration with the specified .INF file.
        /// </summary>
        /// <param name="infFile"></param>
        public ResampleConfiguration(string infFile)
        {
            sections = [];
            ReadINF(infFile);
        }

        /// <summary>
        /// Returns the available data sources specified in the configuration.
        /// </summary>
        /// <returns></returns>
        public List<ResampleSource> GetSources()
        {
            List<ResampleSource> sources = [];
            foreach (ResampleSection section in sections)
            {
                if (section is ResampleSource)
                {
                    sources.Add(section as ResampleSource);
                }
            }
            return sources;
        }

        /// <summary>
        /// Gets the number of sources.
        /// </summary>
        /// <returns></returns>
        public int GetNumSources()
        {
            int counter = 0;
            foreach (ResampleSection section in sections)
            {
                if (section is ResampleSource)
                {
                    counter++;
                }
            }
            return counter;
        }

        /// <summary>
        /// Reads the resample command file specified.
        /// </summary>
        /// <param name="infFile"></param>
        void ReadINF(string infFile)
        {
            StreamReader reader = new StreamReader(infFile);

            ResampleSection currSection = null;

            // Sections start at lines beginning [Destination or [Source; any other [..] header
            // ends the current section so its keys are ignored.
            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine().Trim();
                // Remove comment if present
                if (line.Contains(";"))
                {
                    // Anything after the first semicolon is a comment, even inside quotes.
                    if (line.IndexOf(';') == 0) // Comment is at start, no range
                    {
                        line = string.Empty;
                    }
                    else // Comment is after range
                    {
                        line = line.Substring(0, line.IndexOf(';'));
                    }
                }

                if (line.Length > 0)
                {
                    if (line.StartsWith("[Destination"))
                    {
                        currSection = new ResampleDestination();
                        sections.Add(currSection);
                    }
                    else if (line.StartsWith("[Source"))
                    {
                        currSection = new ResampleSource();
                        sections.Add(currSection);
                    }
                    else if (line.StartsWith("["))
                    {
                        currSection = null;
                    }
                    else if (currSection != null)
                    {
                        // Only the first two parts around '=' are used; a key line without '='
                        // makes strs[1] throw.
                        string[] strs = line.Split('=');
                        // Quotes around keys and values are stripped after trimming spaces.
                        strs[0] = strs[0].Trim().Trim('"');
                        strs[1] = strs[1].Trim().Trim('"');
                        currSection.AddLine(strs[0], strs[1]);
                    }
                }
            }
            reader.Close();
        }
    }
}
