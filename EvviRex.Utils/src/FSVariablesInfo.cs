/*
 * Loads a tab-separated table from the UtilsResource.VariableInfo resource into one shared
 * instance and answers lookups from it. The table is read once, when the instance is built. Each
 * data row is spread across nine parallel lists, so a row's values all sit at the same index in
 * every list. Each getter finds that index by name, GUID or normalized offset, then reads the
 * matching list. Unknown keys give null or a fixed fallback value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EvviRex.Utils.Properties;

namespace EvviRex.Utils
{
    /// <summary>
    /// A singleton containing information about all FS animations
    /// </summary>
    public class FSVariablesInfo
    {
        /// <summary>
        /// Built during type initialization, so the resource is parsed before the first call to
        /// Instance returns.
        /// </summary>
        private static readonly FSVariablesInfo instance = new FSVariablesInfo();

        private FSVariablesInfo()
        {
            FillLists();
        }

        public static FSVariablesInfo Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Parallel lists: entry i of every list comes from the same table row, so all lists must
        /// be added to together, once per row.
        /// </summary>
        private List<string> OffsetList;
        private List<Guid> GuidList;
        private List<string> NameList;
        private List<string> TypeList;
        private List<int> DefaultValueList;
        private List<double> TimeList;
        private List<double> StartAngleList;
        private List<double> EndAngleList;
        private List<string> DescriptionList;

        private void FillLists()
        {
            OffsetList = new List<string>();
            GuidList = new List<Guid>();
            NameList = new List<string>();
            TypeList = new List<string>();
            DefaultValueList = new List<int>();
            TimeList = new List<double>();
            StartAngleList = new List<double>();
            EndAngleList = new List<double>();
            DescriptionList = new List<string>();

            // Lines may end in "\r\n" or "\n", whatever the platform the resource was built on.
            string[] lines = Regex.Split(UtilsResource.VariableInfo, "\r?\n");
            foreach (string line in lines)
            {
                // Lines starting with "#" are comments and empty lines are skipped; every other
                // line must have at least eight tab-separated fields, or the indexing below
                // throws.
                if (!line.StartsWith("#") && line.Length > 0)
                {
                    string[] parts = line.Split('\t');

                    // Offsets are stored normalized so that lookups, which normalize their input
                    // the same way, match whatever the leading zeros or letter case.
                    OffsetList.Add(TrimOffset(parts[0]));

                    // A GUID field of "0" marks a row with no GUID; it is stored as Guid.Empty to
                    // keep the lists aligned.
                    if (parts[1] != "0")
                    {
                        GuidList.Add(new Guid(parts[1]));
                    }
                    else
                    {
                        GuidList.Add(Guid.Empty);
                    }

                    NameList.Add(parts[2]);
                    TypeList.Add(parts[3]);
                    // Convert.ToInt32 throws FormatException if this field is not an integer.
                    DefaultValueList.Add(Convert.ToInt32(parts[4]));
                    TimeList.Add(Converter.ToDouble(parts[5]));
                    StartAngleList.Add(Converter.ToDouble(parts[6]));
                    EndAngleList.Add(Converter.ToDouble(parts[7]));

                    // The ninth field is optional; an empty description keeps DescriptionList
                    // aligned with the others.
                    if (parts.Length > 8)
                    {
                        DescriptionList.Add(parts[8]);
                    }
                    else
                    {
                        DescriptionList.Add("");
                    }
                }
            }
        }

        /// <summary>
        /// IndexOf returns the first matching row, so for a GUID shared by several rows, including
        /// Guid.Empty, the earliest row wins.
        /// </summary>
        public string GetNameFromGuid(Guid guid)
        {
            if (GuidList.Contains(guid))
            {
                return NameList[GuidList.IndexOf(guid)];
            }
            else return null;
        }

        public Guid GetGUIDFromName(string name)
        {
            if (NameList.Contains(name))
            {
                return GuidList[NameList.IndexOf(name)];
            }
            else return Guid.Empty;
        }

        public string GetNameFromOffset(string offset)
        {
            offset = TrimOffset(offset);
            if (OffsetList.Contains(offset))
            {
                return NameList[OffsetList.IndexOf(offset)];
            }
            else return null;
        }

        public string GetOffsetFromName(string name)
        {
            if (NameList.Contains(name))
            {
                return OffsetList[NameList.IndexOf(name)];
            }
            else return null;
        }

        public string GetDescriptionFromName(string name)
        {
            if (NameList.Contains(name))
            {
                return DescriptionList[NameList.IndexOf(name)];
            }
            else return null;
        }

        /// <summary>
        /// A single IndexOf does both the membership test and the lookup; an unknown name gives 0.
        /// </summary>
        public int GetDefaultValueFromName(string name)
        {
            int index;
            index = NameList.IndexOf(name);
            if (index > -1)
            {
                return DefaultValueList[index];
            }
            else return 0;
        }

        /// <summary>
        /// Unsigned and flag types start at 0; every other type gets the signed 16-bit minimum.
        /// </summary>
        public long GetMinValueFromName(string name)
        {
            int index;
            index = NameList.IndexOf(name);
            switch (TypeList[index])
            {
                case "UINT16":
                case "FLAGS16":
                    return 0;
                case "UINT32":
                case "FLAGS32":
                    return 0;
                default:
                    return -32768;
            }
        }

        /// <summary>
        /// Returns long so the 32-bit unsigned maximum 4294967295 fits, which int could not hold.
        /// </summary>
        public long GetMaxValueFromName(string name)
        {
            int index;
            index = NameList.IndexOf(name);
            switch (TypeList[index])
            {
                case "UINT16":
                case "FLAGS16":
                    return 65535;
                case "UINT32":
                case "FLAGS32":
                    return 4294967295;
                default:
                    return 32767;
            }
        }

        /// <summary>
        /// An unknown offset falls back to 100.
        /// </summary>
        public double GetTimeFromOffset(string offset)
        {
            offset = TrimOffset(offset);
            if (OffsetList.Contains(offset))
            {
                return TimeList[OffsetList.IndexOf(offset)];
            }
            else return 100;
        }

        /// <summary>
        /// An unknown offset gives a start angle of 0.
        /// </summary>
        public double GetStartAngleFromOffset(string offset)
        {
            offset = TrimOffset(offset);
            if (OffsetList.Contains(offset))
            {
                return StartAngleList[OffsetList.IndexOf(offset)];
            }
            else return 0;
        }

        /// <summary>
        /// An unknown offset gives an end angle of 360, so with the start fallback of 0 the default
        /// is a full turn.
        /// </summary>
        public double GetEndAngleFromOffset(string offset)
        {
            offset = TrimOffset(offset);
            if (OffsetList.Contains(offset))
            {
                return EndAngleList[OffsetList.IndexOf(offset)];
            }
            else return 360;
        }

        /// <summary>
        /// Same fallbacks as the offset versions: 100 for time, 0 for start angle and 360 for end
        /// angle.
        /// </summary>
        public double GetTimeFromGuid(Guid guid)
        {
            if (GuidList.Contains(guid))
            {
                return TimeList[GuidList.IndexOf(guid)];
            }
            else return 100;
        }

        public double GetStartAngleFromGuid(Guid guid)
        {
            if (GuidList.Contains(guid))
            {
                return StartAngleList[GuidList.IndexOf(guid)];
            }
            else return 0;
        }

        public double GetEndAngleFromGuid(Guid guid)
        {
            if (GuidList.Contains(guid))
            {
                return EndAngleList[GuidList.IndexOf(guid)];
            }
            else return 360;
        }

        /// <summary>
        /// Removes leading zeros and lowercases the offset, e.g. "000B2C" becomes "b2c", so stored
        /// and queried offsets compare equal.
        /// </summary>
        private static string TrimOffset(string offset)
        {
            return offset.TrimStart('0').ToLower();
        }
    }
}
