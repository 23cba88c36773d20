/*
 * Loads a tab-separated table of simulator variables once from the embedded
 * FSUtilsResource.VariableInfo text into a single shared instance, then answers lookups by offset,
 * GUID or name. The table is kept as parallel lists that FillLists appends to together, so one
 * index addresses the same row in every list. Each lookup finds the row's index in one key list
 * and reads the matching entry from another. Unknown keys get fixed defaults rather than errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// The private constructor leaves Instance as the only object, so the resource is parsed once,
    /// when the static initializer runs.
    /// </summary>
    public class FsVariableInfo
    {
        public static FsVariableInfo Instance { get; } = new FsVariableInfo();

        private List<string> _offsetList;
        private List<Guid> _guidList;
        private List<string> _nameList;
        private List<string> _typeList;
        private List<int> _defaultValueList;
        private List<double> _timeList;
        private List<double> _startAngleList;
        private List<double> _endAngleList;
        private List<double> _scaleList;
        private List<string> _descriptionList;
        private FsVariableInfo()
        {
            FillLists();
        }
        private void FillLists()
        {
            _offsetList = new List<string>();
            _guidList = new List<Guid>();
            _nameList = new List<string>();
            _typeList = new List<string>();
            _defaultValueList = new List<int>();
            _timeList = new List<double>();
            _startAngleList = new List<double>();
            _endAngleList = new List<double>();
            _scaleList = new List<double>();
            _descriptionList = new List<string>();

            // Splitting on Environment.NewLine means the resource's line endings must match the
            // platform's. Lines starting with # and empty lines are skipped.
            string[] lines = Regex.Split(FSUtilsResource.VariableInfo, Environment.NewLine);
            foreach (string line in lines)
            {
                if (!line.StartsWith("#") && (line.Length > 0))
                {
                    // Each data row needs at least nine tab-separated columns: offset, GUID, name,
                    // type, default, time, start angle, end angle and scale. The tenth column is
                    // not read, and an eleventh, if present, is the description.
                    string[] elements = line.Split(new [] { '\t' });

                    // Offsets are normalised the same way as at lookup, so "0A3C" and "a3c" refer
                    // to the same row.
                    _offsetList.Add(TrimOffset(elements[0]));
                    // A GUID column of "0" is stored as Guid.Empty.
                    _guidList.Add(elements[1] != "0" ? new Guid(elements[1]) : Guid.Empty);
                    _nameList.Add(elements[2]);
                    _typeList.Add(elements[3]);
                    // Decimals are read with a point, whatever the current culture.
                    _defaultValueList.Add(Convert.ToInt32(elements[4]));
                    _timeList.Add(Convert.ToDouble(elements[5], CultureInfo.InvariantCulture));
                    _startAngleList.Add(Convert.ToDouble(elements[6], CultureInfo.InvariantCulture));
                    _endAngleList.Add(Convert.ToDouble(elements[7], CultureInfo.InvariantCulture));
                    _scaleList.Add(Convert.ToDouble(elements[8], CultureInfo.InvariantCulture));
                    _descriptionList.Add(elements.Length > 10 ? elements[10] : "");
                }
            }
        }
        public string GetNameFromGuid(Guid guid)
        {
            // With duplicate keys the first matching row wins, here and in every other lookup. An
            // unknown GUID gives null.
            if (_guidList.Contains(guid))
            {
                return _nameList[_guidList.IndexOf(guid)];
            }
            return null;
        }
        public string GetNameFromOffset(string offset)
        {
            // The caller's offset is normalised before searching, so leading zeros and letter case
            // do not matter.
            offset = TrimOffset(offset);

            if (_offsetList.Contains(offset))
            {
                return _nameList[_offsetList.IndexOf(offset)];
            }

            return null;
        }
        public string GetDescriptionFromName(string name)
        {
            if (_nameList.Contains(name))
            {
                return _descriptionList[_nameList.IndexOf(name)];
            }
            return null;
        }
        public double GetScaleFromName(string name)
        {
            // Unknown names get a scale of 1.0, so multiplying by the result leaves a value
            // unchanged.
            if (_nameList.Contains(name))
            {
                return _scaleList[_nameList.IndexOf(name)];
            }
            return 1.0;
        }
        public int GetDefaultValueFromName(string name)
        {
            if (_nameList.Contains(name))
            {
                return _defaultValueList[_nameList.IndexOf(name)];
            }
            // Unknown names get a default value of 0.
            return 0;
        }
        public long GetMinValueFromName(string name)
        {
            int index = _nameList.IndexOf(name);
            if (index == -1)
            {
                return short.MinValue;
            }

            // The range comes from the type column. UINT16, FLAGS16, UINT32 and FLAGS32 start at
            // 0, while every other type and any unknown name use the signed 16-bit minimum,
            // -32768.
            switch(_typeList[index])
            {
                case "UINT16":
                case "FLAGS16":
                    return 0;
                case "UINT32":
                case "FLAGS32":
                    return 0;
                default:
                    return short.MinValue;
            }
        }
        public long GetMaxValueFromName(string name)
        {
            int index = _nameList.IndexOf(name);
            if (index == -1)
            {
                return short.MaxValue;
            }

            // Same type cases as the minimum: 65535 for the 16-bit unsigned kinds, 4294967295 for
            // the 32-bit ones, and 32767 otherwise. The method returns long so that uint.MaxValue
            // fits.
            switch(_typeList[index])
            {
                case "UINT16":
                case "FLAGS16":
                    return ushort.MaxValue;
                case "UINT32":
                case "FLAGS32":
                    return uint.MaxValue;
                default:
                    return short.MaxValue;
            }
        }
        public double GetTimeFromOffset(string offset)
        {
            offset = TrimOffset(offset);

            if (_offsetList.Contains(offset))
            {
                return _timeList[_offsetList.IndexOf(offset)];
            }

            // Unknown offsets give a time of 100, a start angle of 0 and an end angle of 360, the
            // same defaults as the name-based versions.
            return 100.0;
        }

        public double GetStartAngleFromOffset(string offset)
        {
            offset = TrimOffset(offset);

            if (_offsetList.Contains(offset))
            {
                return _startAngleList[_offsetList.IndexOf(offset)];
            }

            return 0.0;
        }

        public double GetEndAngleFromOffset(string offset)
        {
            offset = TrimOffset(offset);

            if (_offsetList.Contains(offset))
            {
                return _endAngleList[_offsetList.IndexOf(offset)];
            }

            return 360.0;
        }
        public double GetTimeFromName(string name)
        {
            if (_nameList.Contains(name))
            {
                return _timeList[_nameList.IndexOf(name)];
            }

            return 100.0;
        }
        public double GetStartAngleFromName(string name)
        {
            if (_nameList.Contains(name))
            {
                return _startAngleList[_nameList.IndexOf(name)];
            }

            return 0.0;
        }
        public double GetEndAngleFromName(string name)
        {
            if (_nameList.Contains(name))
            {
                return _endAngleList[_nameList.IndexOf(name)];
            }

            return 360.0;
        }
        private static string TrimOffset(string offset)
        {
            // Drops leading zeros and lowercases: "00FF" becomes "ff", and an offset made only of
            // zeros becomes an empty string.
            return offset.TrimStart('0').ToLower();
        }
    }
}
