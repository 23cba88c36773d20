using System;
using System.Collections.Generic;

namespace EvviRex.Utils.FS
{
	#region FsVariableInfo

	/// <summary>
	/// Variable information singleton class.
	/// </summary>
	public class FsVariableInfo
	{
		#region Private Constructor

		/// <summary>
		/// Parallel lists: index i in every list describes the same variable, so each parsed row
		/// must add to all ten lists or the lookups pair up the wrong fields.
		/// </summary>
		private List<string>	_offsetList;
		private List<Guid>		_guidList;
		private List<string>	_nameList;
		private List<string>	_typeList;
		private List<int>		_defaultValueList;
		private List<double>	_timeList;
		private List<double>	_startAngleList;
		private List<double>	_endAngleList;
		private List<double>	_scaleList;
		private List<string>	_descriptionList;

		/// <summary>
		/// This runs from the static Instance initializer, so a malformed resource line throws
		/// during type initialization and the class stays unusable afterwards.
		/// </summary>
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

			// Lines are split only on this platform's newline sequence, so the resource text must
			// use it.
			var members = System.Text.RegularExpressions.Regex.Split(FSUtilsResource.VariableInfo, Environment.NewLine);

			foreach (var member in members)
			{
				// Lines starting with '#' are comments, and blank lines are skipped.
				if (!member.StartsWith("#") && member.Length > 0)
				{
					// A line needs at least nine tab-separated fields or the indexing below
					// throws. Field 9 is never read, and the description in field 10 is optional.
					var list = member.Split('\t', StringSplitOptions.None);
					_offsetList.Add(TrimOffset(list[0]));
					// "0" means no GUID, so several rows may hold Guid.Empty and a lookup by it
					// finds the first of them.
					_guidList.Add(list[1] != "0" ? new Guid(list[1]) : Guid.Empty);
					// Names match case-sensitively, and every lookup takes the first match, so
					// later rows with a duplicate name or offset are never returned.
					_nameList.Add(list[2]);
					_typeList.Add(list[3]);
					_defaultValueList.Add(Converter.ToInt(list[4], 0));
					_timeList.Add(Converter.ToDouble(list[5], 0d, true));
					_startAngleList.Add(Converter.ToDouble(list[6], 0d, true));
					_endAngleList.Add(Converter.ToDouble(list[7], 0d, true));
					_scaleList.Add(Converter.ToDouble(list[8], 0d, true));
					_descriptionList.Add(list.Length > 10 ? list[10] : "");
				}
			}
		}

		#endregion Private Constructor

		#region Public Member Functions

		#region GetNameFrom...

		/// <summary>
		/// Returns the name of the FSUIPC variable with the given GUID. If there's no variable, null is returned.
		/// </summary>
		/// <param name="guid">The GUID.</param>
		public string GetNameFromGuid(Guid guid)
		{
			// Return null if there's no such offset.
			return _guidList.Contains(guid) ? _nameList[_guidList.IndexOf(guid)] : null;
		}

		/// <summary>
		/// Returns the name of the FSUIPC variable with the given offset. If there's no variable, null is returned.
		/// </summary>
		/// <param name="offset">The offset.</param>
		public string GetNameFromOffset(string offset)
		{
			// Normalise the same way as the stored keys, so "00A0" finds a row stored as "a0".
			offset = TrimOffset(offset);
			// Return null if there's no such offset.
			return _offsetList.Contains(offset) ? _nameList[_offsetList.IndexOf(offset)] : null;
		}

		#endregion

		/// <summary>
		/// Returns the description of the FSUIPC variable with the given name. If there's no variable, NULL is returned.
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		public string GetDescriptionFromName(string name)
		{
			// Return null if there's no such variable.
			return _nameList.Contains(name) ? _descriptionList[_nameList.IndexOf(name)] : null;
		}

		/// <summary>
		/// Returns the scale to apply to an FSX variable
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public double GetScaleFromName(string name)
		{
			// An unknown name gives scale 1, which leaves values unscaled.
			return _nameList.Contains(name) ? _scaleList[_nameList.IndexOf(name)] : 1;
		}

		/// <summary>
		/// Returns the default value of the FSUIPC variable with the given name. If there's no variable, 0 is returned.
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		public int GetDefaultValueFromName(string name)
		{
			return _nameList.Contains(name) ? _defaultValueList[_nameList.IndexOf(name)] : 0;
		}

		/// <summary>
		/// Returns the minimum value of the FSUIPC variable with the given name. If there's no variable, Int16.MinValue is returned.
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		public long GetMinValueFromName(string name)
		{
			// Type names match case-sensitively, and any other type, signed ones included, falls
			// back to the Int16 range.
			int index = _nameList.IndexOf(name);
			if (index == -1)
			{
				return System.Int16.MinValue;
			}

			return _typeList[index] switch
			{
				"UINT16" or "FLAGS16" => UInt16.MinValue,
				"UINT32" or "FLAGS32" => UInt32.MinValue,
				_ => System.Int16.MinValue
			};
		}

		/// <summary>
		/// Returns the maximum value of the FSUIPC variable with the given name. If there's no variable, Int16.MaxValue is returned.
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		public long GetMaxValueFromName(string name)
		{
			int index = _nameList.IndexOf(name);
			if (index == -1)
			{
				return System.Int16.MaxValue;
			}

			// The return type is long so that UInt32.MaxValue fits.
			return _typeList[index] switch
			{
				"UINT16" or "FLAGS16" => UInt16.MaxValue,
				"UINT32" or "FLAGS32" => UInt32.MaxValue,
				_ => System.Int16.MaxValue
			};
		}

		/// <summary>
		/// Returns the time in seconds between two scans of the FSUIPC variable with the given offset. If there's no variable, 100 is returned as default value.
		/// </summary>
		/// <param name="offset">The offset.</param>
		public double GetTimeFromOffset(string offset)
		{
			offset = TrimOffset(offset);
			return _offsetList.Contains(offset) ? _timeList[_offsetList.IndexOf(offset)] : 100;
		}

		/// <summary>
		/// Returns the start angle in degrees when scanning the FSUIPC variable with the given offset. If there's no variable, 0 is returned as default value.
		/// </summary>
		/// <param name="offset">The offset.</param>
		public double GetStartAngleFromOffset(string offset)
		{
			offset = TrimOffset(offset);
			return _offsetList.Contains(offset) ? _startAngleList[_offsetList.IndexOf(offset)] : 0;
		}

		/// <summary>
		/// Returns the end angle in degrees when scanning the FSUIPC variable with the given offset. If there's no variable, 360 is returned as default value.
		/// </summary>
		/// <param name="offset">The offset.</param>
		public double GetEndAngleFromOffset(string offset)
		{
			offset = TrimOffset(offset);
			return _offsetList.Contains(offset) ? _endAngleList[_offsetList.IndexOf(offset)] : 360;
		}

		/// <summary>
		/// Returns the time in seconds between two scans of the FSUIPC variable with the given name. If there's no variable, 100 is returned as default value.
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		public double GetTimeFromName(string name)
		{
			return _nameList.Contains(name) ? _timeList[_nameList.IndexOf(name)] : 100;
		}

		/// <summary>
		/// Returns the start angle in degrees when scanning the FSUIPC variable with the given name. If there's no variable, 0 is returned as default value.
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		public double GetStartAngleFromName(string name)
		{
			return _nameList.Contains(name) ? _startAngleList[_nameList.IndexOf(name)] : 0;
		}

		/// <summary>
		/// Returns the end angle in degrees when scanning the FSUIPC variable with the given name. If there's no variable, 360 is returned as default value.
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		public double GetEndAngleFromName(string name)
		{
			return _nameList.Contains(name) ? _endAngleList[_nameList.IndexOf(name)] : 360;
		}

		#endregion Public Member Functions

		#region Private Member Functions

		/// <summary>
		/// Leading zeros are dropped and letters lowered, so "0A3C" becomes "a3c". A null offset
		/// throws.
		/// </summary>
		private static string TrimOffset(string offset)
		{
			return offset.TrimStart('0').ToLower();
		}

		#endregion Private Member Functions

		#region SingletonCreator

		/// <summary>
		/// The static singleton.
		/// </summary>
		public static FsVariableInfo Instance { get; } = new();
	}

	#endregion SingletonCreator

	#endregion
}
