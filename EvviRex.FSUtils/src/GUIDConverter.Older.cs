/*
 * Converts GUIDs between the dashed form used by .NET Guid and a compact 32-hex-digit form in
 * which the second and third groups are swapped and the last eight bytes are reversed in two runs
 * of four. The two string conversions undo each other. ParseGuid takes the dashed path whenever
 * the string contains a dash.
 */
using System;

namespace EvviRex.FSUtils
{
    public class GUIDConverter
    {
        public static Guid ParseGuid(string value)
        {
            if (value.Contains("-"))
            {
                return new Guid(value);
            }
            else
            {
                return new Guid(FS2004toFSX(value));
            }
        }

        public static string FSXtoFS2004(Guid guid)
        {
            // Guid.ToString() gives lowercase digits, so the compact result is lowercase too.
            return FSXtoFS2004(guid.ToString());
        }

        /// <summary>
        /// Returns null unless the trimmed string has 36 characters with dashes in the standard
        /// places. For example, "01234567-89AB-CDEF-0011-223344556677" becomes
        /// "01234567CDEF89AB3322110077665544".
        /// </summary>
        public static string FSXtoFS2004(string guid)
        {
            guid = guid.Trim(new char[] { '{', '}' });
            if ((guid.Length != 36) || (guid[8] != '-') || (guid[13] != '-') || (guid[18] != '-') || (guid[23] != '-'))
            {
                return null;
            }
            string result =
                guid.Substring(0, 8) + guid.Substring(14, 4) + guid.Substring(9, 4) +
                guid.Substring(26, 2) + guid.Substring(24, 2) + guid.Substring(21, 2) +
                guid.Substring(19, 2) + guid.Substring(34, 2) + guid.Substring(32, 2) +
                guid.Substring(30, 2) + guid.Substring(28, 2);

            return result;
        }

        /// <summary>
        /// Checks only the length: any input that is not 32 characters gives null, which makes the
        /// Guid constructor in ParseGuid throw.
        /// </summary>
        public static string FS2004toFSX(string guid)
        {
            if (guid.Length != 32) { return null; }
            string result =
                guid.Substring(0, 8) + "-" + guid.Substring(12, 4) + "-" + guid.Substring(8, 4) + "-" +
                guid.Substring(22, 2) + guid.Substring(20, 2) + "-" + guid.Substring(18, 2) +
                guid.Substring(16, 2) + guid.Substring(30, 2) + guid.Substring(28, 2) +
                guid.Substring(26, 2) + guid.Substring(24, 2);
            return result;
        }

    }
}
