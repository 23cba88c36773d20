/*
 * Points the Windows native DLL search at an x86 or x64 folder beside the executing assembly,
 * chosen to match the process bitness.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace EvviRex.Utils
{
    public static class DllSearchPath
    {

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool SetDllDirectory(string lpPathName);

        public static bool SetDLLSearchPath()
        {
            string sPathToLoad;

            // IntPtr.Size is 4 only in a 32-bit process, so an assembly in C:\App yields
            // C:\App\x86 there and C:\App\x64 otherwise.
            if (IntPtr.Size == 4)
                sPathToLoad = string.Format(@"{0}\x86", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            else
                sPathToLoad = string.Format(@"{0}\x64", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            // False means the call failed; because SetLastError is true, Marshal.GetLastWin32Error
            // can report why.
            return SetDllDirectory(sPathToLoad);
        }

    }
}
