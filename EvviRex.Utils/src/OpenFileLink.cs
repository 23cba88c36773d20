using System.Diagnostics;

namespace EvviRex.Utils
{
    /// <summary>
    /// Opens a file, folder, web link or program the way the desktop does (shell execute).
    /// </summary>
    public static class OpenFileLink
    {
        public static void Open(string target, string arguments = "")
        {
            using (Process.Start(new ProcessStartInfo(target, arguments) { UseShellExecute = true }))
            {
            }
        }
    }
}
