/*
 * Converts object GUIDs between the standard dashed text form and a 32-character undashed form
 * with reordered groups, and parses either form into a Guid.
 */
using System;

namespace EvviRex.FSUtils
{
    public static class GuidConverter
    {
        public static Guid ParseGuid(string value)
        {
            // A dash selects the standard form. Any other input goes through FS2004toFSX, which
            // returns null for a length other than 32, and the Guid constructor then throws.
            if (value.Contains("-"))
            {
                return new Guid(value);
            }
            return new Guid(FS2004toFSX(value));
        }

        public static string FSXtoFS2004(Guid guid)
        {
            return FSXtoFS2004(guid.ToString());
        }

        public static string FSXtoFS2004(string guid)
        {
            // Example: 00112233-4455-6677-8899-aabbccddeeff becomes
            // 0011223366774455bbaa9988ffeeddcc.
            guid = guid.Trim(new[] { '{', '}' });

            if (guid.Length != 36 || guid[8] != '-' || guid[13] != '-' || guid[18] != '-' || guid[23] != '-')
            {
                return null;
            }

            string fs2004Format = guid.Substring(0, 8) +
                             guid.Substring(14, 4) + guid.Substring(9, 4) +
                             guid.Substring(26, 2) + guid.Substring(24, 2) + guid.Substring(21, 2) + guid.Substring(19, 2) +
                             guid.Substring(34, 2) + guid.Substring(32, 2) + guid.Substring(30, 2) + guid.Substring(28, 2);
            return fs2004Format;
        }

        public static string FS2004toFSX(string guid)
        {
            if (guid.Length != 32)
            {
                return null;
            }

            // Exact inverse of FSXtoFS2004: it swaps the second and third groups back and reverses
            // the byte pairs of the last two runs.
            string umGuid = guid.Substring(0, 8) + "-" + guid.Substring(12, 4) + "-" + guid.Substring(8, 4) + "-" +
                            guid.Substring(22, 2) + guid.Substring(20, 2) + "-" + guid.Substring(18, 2) + guid.Substring(16, 2) +
                            guid.Substring(30, 2) + guid.Substring(28, 2) + guid.Substring(26, 2) + guid.Substring(24, 2);

            return umGuid;
        }
    }
}
