/*
 * Reads an INF-style text file into an ordered list of sections and exposes the source sections.
 * Each line has any text after ';' removed. A header starting with [Destination or [Source opens a
 * new section, and any other bracketed header closes the current one. Each key=value line is
 * passed to the open section's AddLine. ResampleSource turns known keys, including alternative key
 * names, into typed properties.
 */
namespace EvviRex.scenProc
{
    using EvviRex.Utils;
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class ResampleConfiguration
    {
        #region Member variables
        /// <summary>
        /// Holds destination and source sections in the order their headers appear in the file.
        /// </summary>
        List<ResampleSection> sections;
        #endregion

        public ResampleConfiguration(string infFile)
        {
            sections = new List<ResampleSection>();

            // The file is read during construction, so a bad path or bad content fails when the
            // object is created.
            ReadINF(infFile);
        }

        public List<ResampleSource> GetSources()
        {
            List<ResampleSource> srcs = new List<ResampleSource>();
            foreach (ResampleSection sec in sections)
            {
                if (sec is ResampleSource)
                    srcs.Add(sec as ResampleSource);
            }
            return (srcs);
        }

        public int GetNumSources()
        {
            int count = 0;
            foreach (ResampleSection sec in sections)
            {
                if (sec is ResampleSource)
                    count++;
            }
            return (count);
        }
        #region Parsers

        void ReadINF(string infFile)
        {
            StreamReader sr = new StreamReader(infFile);

            ResampleSection section = null;
            while (!sr.EndOfStream)
            {
                string ln = sr.ReadLine().Trim();
                // Text after the first ';' is treated as a comment, so SourceFile = a.tif ; note
                // becomes SourceFile = a.tif.
                if (ln.Contains(";"))
                    ln = ln.Substring(0, ln.IndexOf(';')).Trim();
                if (ln.Length > 0)
                {
                    // The prefix match means [Destination] and [Source1] or [Source2] are all
                    // recognised. Each Source header adds another ResampleSource.
                    if (ln.StartsWith("[Destination"))
                    {
                        section = new ResampleDestination();
                        sections.Add(section);
                    }
                    else if (ln.StartsWith("[Source"))
                    {
                        section = new ResampleSource();
                        sections.Add(section);
                    }
                    else if (ln.StartsWith("["))
                        section = null;
                    else
                    {
                        // Lines that come before any section, or inside an unrecognised section,
                        // are ignored.
                        if (section != null)
                        {
                            string[] exp = ln.Split(new char[] {'='});
                            // Spaces and double quotes are trimmed from both key and value, so
                            // SourceFile = "a.tif" gives SourceFile and a.tif. Only the text
                            // between the first and second '=' is used as the value.
                            exp[0] = exp[0].Trim().Trim(new char[] {'"'});
                            exp[1] = exp[1].Trim().Trim(new char[] {'"'});
                            section.AddLine(exp[0], exp[1]);
                        }
                    }
                }
            }

            sr.Close();
        }
        #endregion
    }

    public class ResampleSource : ResampleSection
    {
        public string SourceFile { get; set; }
        public string SourceDir { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public double xDim { get; set; }
        public double yDim { get; set; }
        public string Type { get; set; }

        public string GetFilename()
        {
            // Joins the directory and file name with a backslash: SourceDir data and SourceFile
            // a.tif give data\a.tif.
            return (string.Format("{0}\\{1}", this.SourceDir, this.SourceFile));
        }

        #region AddLine function
        public override void AddLine(string command, string value)
        {
            // Keys are matched case-sensitively. Unknown keys are ignored, and each pair of names,
            // such as Lat and ulyMap, fills the same property, with the later line winning.
            switch (command)
            {
                case "SourceFile":
                    this.SourceFile = value;
                    break;
                case "SourceDir":
                    this.SourceDir = value;
                    break;
                case "Lat":
                case "ulyMap":
                    this.Lat = Converter.ToDouble(value);
                    break;
                case "Lon":
                case "ulxMap":
                    this.Lon = Converter.ToDouble(value);
                    break;
                case "xDim":
                case "CellXdimensionDeg":
                    this.xDim = Converter.ToDouble(value);
                    break;
                case "yDim":
                case "CellYdimensionDeg":
                    this.yDim = Converter.ToDouble(value);
                    break;
                case "Type":
                    this.Type = value;
                    break;
            }
        }
        #endregion
    }
}
