/*
 * Holds a table of variables parsed once from the embedded resource FSUtilsResource.VariableInfo
 * and answers lookups by GUID, offset or name. Parsing fills nine parallel lists, one element per
 * data row, so the same index in every list describes one variable. Each lookup finds the index in
 * its key list and reads the matching list. Unknown keys return fixed defaults instead of
 * throwing. Offsets pass through TrimOffset both when stored and when looked up, so callers may
 * use any leading zeros or letter case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace EvviRex.FSUtils {
    public class FSVariablesInfo {
        /// <summary>
        /// Built by the static initializer on first use of the type, so the resource is parsed once
        /// per process and every caller shares the same lists.
        /// </summary>
        private static readonly FSVariablesInfo instance = new FSVariablesInfo();

        /// <summary>
        /// These lists must stay the same length, since all lookups index them with one shared
        /// position; FillLists adds exactly one element to each of them for every data row.
        /// </summary>
        private List<string> offsetList;
        private List<Guid> guidList;
        private List<string> nameList;
        private List<string> typeList;
        private List<int> defaultValueList;
        private List<double> timeList;
        private List<double> startAngleList;
        private List<double> endAngleList;
        private List<string> descriptionList;

        public static FSVariablesInfo Instance {
            get { return instance; }
        }

        private FSVariablesInfo() {
            FillLists();
        }

        private void FillLists() {
            offsetList = new List<string>();
            guidList = new List<Guid>();
            nameList = new List<string>();
            typeList = new List<string>();
            defaultValueList = new List<int>();
            timeList = new List<double>();
            startAngleList = new List<double>();
            endAngleList = new List<double>();
            descriptionList = new List<string>();

            // Rows are separated by Environment.NewLine, so the resource's line breaks must match
            // that sequence for it to split into rows.
            foreach (string line in Regex.Split(FSUtilsResource.VariableInfo, Environment.NewLine)) {
                // Lines starting with '#' and empty lines are skipped. Every other line needs at
                // least eight tab-separated fields; fewer makes the indexing below throw.
                if (!line.StartsWith("#") && line.Length > 0) {
                    string[] split = line.Split('\t');

                    offsetList.Add(TrimOffset(split[0]));

                    // A "0" in the GUID column means the row has no GUID and stores Guid.Empty. As
                    // a result, GetNameFromGuid(Guid.Empty) returns the name of the first such
                    // row.
                    if (split[1] != "0") {
                        guidList.Add(new Guid(split[1]));
                    }
                    else {
                        guidList.Add(Guid.Empty);
                    }

                    nameList.Add(split[2]);
                    typeList.Add(split[3]);
                    // Decimals are read with a point, whatever the current culture.
                    defaultValueList.Add(Convert.ToInt32(split[4]));
                    timeList.Add(Convert.ToDouble(split[5], CultureInfo.InvariantCulture));
                    startAngleList.Add(Convert.ToDouble(split[6], CultureInfo.InvariantCulture));
                    endAngleList.Add(Convert.ToDouble(split[7], CultureInfo.InvariantCulture));
                    // The ninth column is optional. Storing "" keeps the lists aligned and lets
                    // GetDescriptionFromName return "" for a known name that has no description,
                    // and null only for an unknown name.
                    if (split.Length > 8) {
                        descriptionList.Add(split[8]);
                    }
                    else {
                        descriptionList.Add("");
                    }
                }
            }
        }

        /// <summary>
        /// Contains followed by IndexOf scans the list twice; with duplicate keys the first row
        /// wins, and the same holds for every lookup below.
        /// </summary>
        public string GetNameFromGuid(Guid guid) {
            if (guidList.Contains(guid)) {
                return nameList[guidList.IndexOf(guid)];
            }
            return null;
        }

        public string GetNameFromOffset(string offset) {
            offset = TrimOffset(offset);
            if (offsetList.Contains(offset)) {
                return nameList[offsetList.IndexOf(offset)];
            }
            return null;
        }

        public string GetDescriptionFromName(string name) {
            if (nameList.Contains(name)) {
                return descriptionList[nameList.IndexOf(name)];
            }
            return null;
        }

        public int GetDefaultValueFromName(string name) {
            if (nameList.Contains(name)) {
                return defaultValueList[nameList.IndexOf(name)];
            }
            return 0;
        }

        /// <summary>
        /// The unsigned and flag types give 0; unknown names and any other type give -32768, the
        /// signed 16-bit minimum.
        /// </summary>
        public long GetMinValueFromName(string name) {
            int index = nameList.IndexOf(name);
            if (index == -1) { return -32768;}
            string type = typeList[nameList.IndexOf(name)];
            switch (type) {
                case ("UINT16"): return 0;
                case ("FLAGS16"): return 0;
                case ("UINT32"): return 0;
                case ("FLAGS32"): return 0;
                default: return -32768;
            }
        }

        /// <summary>
        /// The result is long so that 4294967295, the unsigned 32-bit maximum, fits. Unknown names
        /// and other types give 32767, and the 16-bit unsigned types give 65535.
        /// </summary>
        public long GetMaxValueFromName(string name) {
            int index = nameList.IndexOf(name);
            if (index == -1) { return 32767; }
            string type = typeList[nameList.IndexOf(name)];
            switch (type) {
                case ("UINT16"): return 65535;
                case ("FLAGS16"): return 65535;
                case ("UINT32"): return 4294967295;
                case ("FLAGS32"): return 4294967295;
                default: return 32767;
            }
        }

        /// <summary>
        /// Unknown offsets give 100, and the angle lookups give 0 and 360, so an unknown variable
        /// spans a full circle.
        /// </summary>
        public double GetTimeFromOffset(string offset) {
            offset = TrimOffset(offset);
            if (offsetList.Contains(offset)) {
                return timeList[offsetList.IndexOf(offset)];
            }
            return 100;
        }

        public double GetStartAngleFromOffset(string offset) {
            offset = TrimOffset(offset);
            if (offsetList.Contains(offset)) {
                return startAngleList[offsetList.IndexOf(offset)];
            }
            return 0;
        }

        public double GetEndAngleFromOffset(string offset) {
            offset = TrimOffset(offset);
            if (offsetList.Contains(offset)) {
                return endAngleList[offsetList.IndexOf(offset)];
            }
            return 360;
        } 

        public double GetTimeFromName(string name) {
            if (nameList.Contains(name)) {
                return timeList[nameList.IndexOf(name)];
            }
            return 100;
        }

        public double GetStartAngleFromName(string name) {
            if (nameList.Contains(name)) {
                return startAngleList[nameList.IndexOf(name)];
            }
            return 0;
        }

        public double GetEndAngleFromName(string name) {
            if (nameList.Contains(name)) {
                return endAngleList[nameList.IndexOf(name)];
            }
            return 360;
        }

        /// <summary>
        /// Strips every leading '0' and lower-cases the rest, so "00BC0" and "bc0" both become
        /// "bc0". A null offset throws here.
        /// </summary>
        private static string TrimOffset(string offset) {
            return offset.TrimStart(new char[] { '0' }).ToLower();
        }
    }
}
