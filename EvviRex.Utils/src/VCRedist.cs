/*
 * Detects Visual C++ runtimes by looking for msvcp140.dll at fixed paths or for HKLM Installer
 * product keys, choosing the 32-bit or 64-bit variant by the process's pointer size.
 */
using System;
using Microsoft.Win32;
using System.IO;

namespace EvviRex.Utils
{
    public class VCRedist
    {
        public static bool VCRedist2015Installed()
        {
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one.
            if (IntPtr.Size == 4)
            {
                // 32 bit process
                if (Directory.Exists("c:\\windows\\SysWOW64"))
                {
                    return File.Exists("c:\\windows\\SysWOW64\\msvcp140.dll");
                }

                return File.Exists("c:\\windows\\system32\\msvcp140.dll");
            }

            return File.Exists("c:\\windows\\system32\\msvcp140.dll");
        }

        public static string VCRedist2008Link()
        {
            // The installer matches the process's bitness, not the operating system's.
            if (IntPtr.Size == 4)
            {
                return "https://download.microsoft.com/download/5/D/8/5D8C65CB-C849-4025-8E95-C3966CAFD8AE/vcredist_x86.exe";
            }

            return "https://download.microsoft.com/download/5/D/8/5D8C65CB-C849-4025-8E95-C3966CAFD8AE/vcredist_x64.exe";
        }

        public static bool VCRedist2008Installed()
        {
            string productID;
            if (IntPtr.Size == 4)
            {
                productID = @"SOFTWARE\Classes\Installer\Products\6E815EB96CCE9A53884E7857C57002F0";
            }
            else
            {
                productID = @"SOFTWARE\Classes\Installer\Products\67D6ECF5CD5FBA732B8B22BAC8DE1B4D";
            }

            // OpenSubKey returns null when the key is absent, so the key existing is enough to
            // count as installed.
            RegistryKey installedVersions = Registry.LocalMachine.OpenSubKey(productID);
            if (installedVersions != null)
            {
                return true;
            }

            return false;
        }
    }
}
