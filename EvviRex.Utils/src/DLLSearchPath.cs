using System;
using System.Runtime.InteropServices;

namespace EvviRex.Utils
{
    /// <summary>
    /// Points the native library search at an "x86" or "x64" subfolder of the application folder so
    /// that the DLL matching the process bitness is found.
    /// </summary>
    public static class DLLSearchPath
    {
        // Calling Windows API -->
        #region External Windows DLL Imports
        
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool SetDllDirectory(string lpPathName);
       
        #endregion
        // Calling Windows API
        
        // Call this function at the beginning of the program execution,
        // since any DLL loaded prior to calling this function will resolve via the 
        // normal DLL search path as defined on http://msdn.microsoft.com/en-us/library/ms682586(VS.85).aspx.
        public static bool SetDLLSearchPath()
        {
            // x86 or x64?
            string path;
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so this follows the
            // process, not the operating system.
            if (IntPtr.Size == 4) // 32bit size
                path = AppDomain.CurrentDomain.BaseDirectory + "x86";
            else
                path = AppDomain.CurrentDomain.BaseDirectory + "x64";
            // BaseDirectory normally ends with a backslash, so the folder name is appended
            // directly; returns false if the Windows call fails.
            return SetDllDirectory(path);
        }
        
    }
}
