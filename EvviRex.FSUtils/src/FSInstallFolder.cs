/*
 * GetFolder returns an empty string for every FsVersion, ignoring its argument.
 */
using System.Xml.Serialization;
using EvviRex.Utils.FS;

namespace EvviRex.FSUtils
{
    public class FSInstallFolder
    {
        public static string GetFolder(FsVersion version)
        {
            return string.Empty;
        }

    }
}
