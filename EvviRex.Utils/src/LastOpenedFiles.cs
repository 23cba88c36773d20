using System.Collections.Specialized;

namespace EvviRex.Utils
{
    /// <summary>
    /// The recently used files list kept in a settings StringCollection, newest first.
    /// </summary>
    public static class LastOpenedFiles
    {
        const int MaxFiles = 10;

        /// <summary>
        /// Moves (or adds) the file to the top and keeps at most ten entries; a null list starts a new one.
        /// </summary>
        public static StringCollection SetRecentlyUsedFile(string filename, StringCollection files)
        {
            var result = new StringCollection { filename };
            foreach (string file in GetRecentlyUsedFiles(files))
            {
                if (result.Count < MaxFiles && !string.Equals(file, filename, StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(file);
                }
            }
            return result;
        }

        public static List<string> GetRecentlyUsedFiles(StringCollection files) =>
            files == null ? new List<string>() : files.Cast<string>().Where(f => !string.IsNullOrEmpty(f)).ToList();
    }
}
