/*
 * Checks the registry under HKLM Software\Microsoft\DirectX for one of two accepted Version
 * strings. On a mismatch it stores a prompt naming the calling tool in Error.
 */
using System;
using Microsoft.Win32;

namespace EvviRex.Utils
{
    public class DirectX
    {
        public string Error { get; private set; }

        public const string DownloadLink = "https://www.microsoft.com/en-us/download/details.aspx?id=35";

        public bool CheckDirectX90cInstalled(string toolName)
        {
            bool installed = false;

            // A missing key returns false without setting Error, so Error can still be null after
            // a false result.
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\DirectX");
            if(regKey != null)
            {
                string version = (string)regKey.GetValue("Version");
                installed = ((version == "4.09.00.0904") || (version == "4.09.0000.0904"));

                if(!installed)
                {
                    Error = GetErrorMessage(toolName);        
                }
            }

            return installed;
        }

        public static string GetErrorMessage(string toolName)
        {
            return toolName + " requires DirectX 9.0c and this version is not installed. Do you want to download it now?";
        }
    }
}
