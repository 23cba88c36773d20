using System.IO;

namespace EvviRex.Utils
{
    public static class FileLocked
    {
        public static string ErrorMessage(string filename)
        {
            return "The file is in use by another process and can not be written to: " + filename;
        }

        /// <summary>
        /// Returns false when the file does not exist; any failure to open it counts as locked.
        /// </summary>
        public static bool IsFileLocked(string filename, FileAccess access)
        {
            FileInfo fileInfo = new FileInfo(filename);

            if (fileInfo.Exists)
            {
                FileStream fileStream = null;

                try
                {
                    // ReadWrite sharing lets the open succeed beside other handles unless they
                    // deny the requested access.
                    fileStream = fileInfo.Open(FileMode.Open, access, FileShare.ReadWrite);
                }
                catch
                {
                    // The file is unavailable because it is:
                    // still being written to
                    // or being processed by another thread
                    // or does not exist (has already been processed)
                    return true;
                }
                finally
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }
            }

            return false;
        }
    }
}
