namespace EvviRex.Utils;

/// <summary>
/// When file manipulation happens, careful checking that the folder is writable needs to be ensured.
/// </summary>
public static class FolderCanWrite
{
    public static bool HasWriteAccessToFolder(string folderPath)
    {
        try
        {
            // A missing folder reports true; only an existing folder gets the probe file.
            if (!Directory.Exists(folderPath))
            {
                return true;
            }

            // Cleanly delete the test file after attempting to create. 
            using (File.Create(Path.Combine(folderPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) {}
            return true;
        }
        catch
        {
            // Any exception from the probe reports false.
            return false;
        }
    }
}
