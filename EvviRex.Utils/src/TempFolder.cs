using System.Diagnostics;

namespace EvviRex.Utils
{
    /// <summary>
    /// Temporary files of this process live under &lt;temp&gt;/EvviRex/&lt;process id&gt;, so parallel workers
    /// never share (or remove) each other's folders. A sub folder name of "" means that root.
    /// </summary>
    public static class TempFolder
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "EvviRex", Process.GetCurrentProcess().Id.ToString());

        public static string TempFolderPath(string folder = "") => Path.Combine(root, folder);

        /// <summary>
        /// Creates the folder; with clean an existing folder is emptied first.
        /// </summary>
        public static void EnsureExists(string folder = "", bool clean = false)
        {
            if (clean)
            {
                Remove(folder);
            }
            Directory.CreateDirectory(TempFolderPath(folder));
        }

        public static void Remove(string folder)
        {
            string path = TempFolderPath(folder);
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// A new unique file name with the given extension (without dot) in the folder.
        /// </summary>
        public static string TempFile(string extension, string folder = "") =>
            Path.Combine(TempFolderPath(folder), Guid.NewGuid().ToString("N") + "." + extension);
    }
}
