/*
 * Converts GUIDs between the dashed form and a 32-character undashed form with reordered hex
 * pairs; the two string conversions undo each other, and ParseGuid accepts either form.
 */
using System;

namespace EvviRex.Utils.FS
{
	public static class GuidConverter
	{
		public static Guid ParseGuid(string value)
		{
			if (value.Contains("-"))
			{
				return new(value);
			}
			return new(FS2004toFSX(value));
		}

		public static string FSXtoFS2004(Guid guid)
		{
			return FSXtoFS2004(guid.ToString());
		}

		public static string FSXtoFS2004(string guid)
		{
			guid = guid.Trim('{', '}');
			if (guid.Length != 36 ||
				guid[8] != '-' ||
				guid[13] != '-' ||
				guid[18] != '-' ||
				guid[23] != '-')
			{
				return null;
			}
			// Keeps the first group, swaps the second and third groups, and reverses the order of
			// the two-character pairs within the last two groups.
			return guid.Substring(0, 8) + guid.Substring(14, 4) + guid.Substring(9, 4) + guid.Substring(26, 2) + guid.Substring(24, 2) + guid.Substring(21, 2) + guid.Substring(19, 2) + guid.Substring(34, 2) + guid.Substring(32, 2) + guid.Substring(30, 2) + guid.Substring(28, 2);
		}

		public static string FS2004toFSX(string guid)
		{
			// Any other length yields null, which ParseGuid hands straight to the Guid
			// constructor.
			if (guid.Length != 32)
			{
				return null;
			}
			return guid.Substring(0, 8) + "-" + guid.Substring(12, 4) + "-" + guid.Substring(8, 4) + "-" + guid.Substring(22, 2) + guid.Substring(20, 2) + "-" + guid.Substring(18, 2) + guid.Substring(16, 2) + guid.Substring(30, 2) + guid.Substring(28, 2) + guid.Substring(26, 2) + guid.Substring(24, 2);
		}
	}
}
