using System;

namespace EvviRex.Utils
{
    public class GUIDConverter
    {
        /// <summary>
        /// Converts a GUID used in FSX to the corresponding GUID used in FS2004, FS9 and P3D.
        /// </summary>
        /// <param name="guid">The GUID to convert</param>
        /// <returns>Returns the converted GUID. On errors this method returns null.</returns>
        public static string FSXtoFS2004(Guid guid)
        {
            return FSXtoFS2004(guid.ToString());
        }

        /// <summary>
        /// Converts a GUID used in FSX to the corresponding GUID used in FS2004, FS9 and P3D.
        /// </summary>
        /// <param name="guid">The GUID to convert</param>
        /// <returns>Returns the converted GUID. On errors this method returns null.</returns>
        public static string FSXtoFS2004(string guid)
        {
            string ret;
            guid = guid.Trim('{', '}');

            if (guid.Length != 36 || guid[8] != '-' || guid[13] != '-' || guid[18] != '-' || guid[23] != '-')
            {
                return null;
            }
            else
            {
                // For "aaaaaaaa-bbbb-cccc-ddee-ffgghhiijjkk" the result is
                // "aaaaaaaaccccbbbbggffeeddkkjjiihh", 32 characters without dashes.
                ret = guid.Substring(0, 8);
                ret += guid.Substring(14, 4);
                ret += guid.Substring(9, 4);
                ret += guid.Substring(26, 2);
                ret += guid.Substring(24, 2);
                ret += guid.Substring(21, 2);
                ret += guid.Substring(19, 2);
                ret += guid.Substring(34, 2);
                ret += guid.Substring(32, 2);
                ret += guid.Substring(30, 2);
                ret += guid.Substring(28, 2);
                return ret;
            }
        }

        /// <summary>
        /// Converts a GUID used in FS2004/FS9/P3D to the corresponding GUID used in FSX.
        /// </summary>
        /// <param name="guid">The GUID to convert</param>
        /// <returns>Returns the converted GUID. On errors this method returns null.</returns>
        public static string FS2004toFSX(string guid)
        {
            string ret;

            if (!(guid.Length == 32))
            {
                return null;
            }
            else
            {
                // "aaaaaaaaccccbbbbggffeeddkkjjiihh" becomes
                // "aaaaaaaa-bbbb-cccc-ddee-ffgghhiijjkk" again.
                ret = guid.Substring(0, 8);
                ret += "-";
                ret += guid.Substring(12, 4);
                ret += "-";
                ret += guid.Substring(8, 4);
                ret += "-";
                ret += guid.Substring(22, 2);
                ret += guid.Substring(20, 2);
                ret += "-";
                ret += guid.Substring(18, 2);
                ret += guid.Substring(16, 2);
                ret += guid.Substring(30, 2);
                ret += guid.Substring(28, 2);
                ret += guid.Substring(26, 2);
                ret += guid.Substring(24, 2);
                return ret;
            }
        }
    }
}
