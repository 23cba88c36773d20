/*
 * Produces an 8.3-style name for a file. It prefers the name Windows reports through
 * GetShortPathName, truncated when needed, and otherwise shortens the given filename itself.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace EvviRex.Utils
{
    public static class DosFilenameGenerator
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)]string  path,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder  shortPath, int shortPathLength);

        public static string GetDosFilename(string filepath, string filename)
        {
            string extension = Path.GetExtension(filename);

            if (filepath != null)
            {
                StringBuilder shortPath = new StringBuilder(255);
                GetShortPathName(filepath, shortPath, shortPath.Capacity);
                string dosFilename = Path.GetFileName(shortPath.ToString());
                // A stem over eight characters becomes its first six characters plus "~1", with
                // the extension taken from filename. For example, "LongDocument.txt" becomes
                // "LongDo~1.txt".
                if(Path.GetFileNameWithoutExtension(dosFilename).Length > 8)
                {
                    dosFilename = Path.ChangeExtension(dosFilename.Substring(0,6) + "~1", extension);
                }
                return dosFilename;
            }

            // Fallback to generating filename myself.
            if (Path.GetFileNameWithoutExtension(filename).Length > 8)
            {
                // This applies the same truncation to the given filename when no path is supplied,
                // so no file system lookup happens.
                return Path.ChangeExtension(filename.Substring(0, 6) + "~1", extension);
            }
            return filename;
        }
    }
}
