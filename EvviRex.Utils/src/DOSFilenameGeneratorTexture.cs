/*
 * Builds a DOS-style 8.3 file name, using the Windows short path of filepath when one is given and
 * otherwise the given texture name. Any stem longer than eight characters becomes its first six
 * characters, "~1", and its last four characters.
 */
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace EvviRex.Utils
{
	public class DOSFilenameGenerator
	{
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string path,
			[MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath,
			int shortPathLength);
		
		public static string GetDOSFilename(string filepath, string texfilename)
		{
			if (filepath != null) {
				StringBuilder shortPath = new StringBuilder(255);
				GetShortPathName(filepath, shortPath, shortPath.Capacity);
				string ret = Path.GetFileName(shortPath.ToString());
				if (Path.GetFileNameWithoutExtension(ret).Length > 8) {
					// For example, "longtexturename.bmp" has a 15-character stem and becomes
					// "longte~1.bmp".
					ret = ret.Substring(0, 6) + "~1" + ret.Substring(ret.Length - 4, 4);
				}
				return ret;
			} else {
				if (Path.GetFileNameWithoutExtension(texfilename).Length > 8) {
					return texfilename.Substring(0, 6) + "~1" + texfilename.Substring(texfilename.Length - 4, 4);
				} else {
					return texfilename;
				}
			}
		}
	}
}
