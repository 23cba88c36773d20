using System.Xml.Serialization;

namespace EvviRex.FSUtils
{
    public class FSInstallFolder
    {
        public static string GetFolder(FSVersion version)
        {
            return string.Empty;
        }

    }
}
