/*
 * Finds install and SDK folders by reading registry values and returns them without trailing
 * backslashes, or null when no listed key holds the value. Each property reads the registry again
 * on every access and tries a fixed sequence of keys, returning the first value found. The FSX and
 * P3D lookups use CurrentUser, while FS2004 and both SDK lookups use LocalMachine.
 */
using System;

namespace EvviRex.Utils
{
    public class FSRegistry
    {
        /// <summary>
        /// Strips every trailing backslash, so C:\Sim\\ becomes C:\Sim and callers can append
        /// \autogen without doubling the separator. Callers pass only values already checked for
        /// null.
        /// </summary>
        static string TrimSlashes(string path)
        {
            return path.TrimEnd(new char[] { '\\' });
        }

        /// <summary>
        /// The second 10.0 key is tried only when the first is missing or has no AppPath value.
        /// </summary>
        public static string FSXPath
        {
            get
            {
                Microsoft.Win32.RegistryKey registry = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Microsoft Games\Flight Simulator\10.0");
                if (registry != null)
                {
                    if (registry.GetValue("AppPath") != null)
                        return TrimSlashes((string)registry.GetValue("AppPath"));
                }

                registry = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Microsoft Games\Flight Simulator - Steam Edition\10.0");
                if (registry != null)
                {
                    if (registry.GetValue("AppPath") != null)
                        return TrimSlashes((string)registry.GetValue("AppPath"));
                }

                return null;
            }
        }

        /// <summary>
        /// Reads a single CurrentUser key with no fallback and returns null when the key or its
        /// AppPath value is absent.
        /// </summary>
        public static string P3DPath
        {
            get
            {
                Microsoft.Win32.RegistryKey registry = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\LockheedMartin\Prepar3d");
                if (registry != null)
                {
                    if (registry.GetValue("AppPath") != null)
                        return TrimSlashes((string)registry.GetValue("AppPath"));
                }

                return null;
            }
        }

        /// <summary>
        /// Reads one CurrentUser key, spelled differently from the P3DPath key, and returns null
        /// when it or AppPath is missing.
        /// </summary>
        public static string P3Dv2Path
        {
            get
            {
                Microsoft.Win32.RegistryKey registry = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Lockheed Martin\Prepar3d v2");
                if (registry != null)
                {
                    if (registry.GetValue("AppPath") != null)
                        return TrimSlashes((string)registry.GetValue("AppPath"));
                }

                return null;
            }
        }

        /// <summary>
        /// Despite the name, the two Prepar3D_SDK keys are tried before the FSX SDK keys, so the
        /// Prepar3D SDK folder is returned when both are installed. The value name changes between
        /// the pairs, SetupPath first and SdkRootdir second.
        /// </summary>
        public static string FSXSDKPath
        {
            get
            {
                Microsoft.Win32.RegistryKey registry;

                // on 64-bit machines Prepar3D SDK is under ...Wow6432Node...
                // on 32-bit machines it is under ...CurrentVersion...
                registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\LockheedMartin\Prepar3D_SDK");
                if (registry != null)
                {
                    if (registry.GetValue("SetupPath") != null)
                        return TrimSlashes((string)registry.GetValue("SetupPath"));
                }
                registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\LockheedMartin\Prepar3D_SDK");
                if (registry != null)
                {
                    if (registry.GetValue("SetupPath") != null)
                        return TrimSlashes((string)registry.GetValue("SetupPath"));
                }

                // on 64-bit machines FSX SDK is under ...Wow6432Node...
                // on 32-bit machines it is under ...CurrentVersion...
                registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Microsoft Games\Flight Simulator X SDK");
                if (registry != null)
                {
                    if (registry.GetValue("SdkRootdir") != null)
                        return TrimSlashes((string)registry.GetValue("SdkRootdir"));
                }
                registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Microsoft Games\Flight Simulator X SDK");
                if (registry != null)
                {
                    if (registry.GetValue("SdkRootdir") != null)
                        return TrimSlashes((string)registry.GetValue("SdkRootdir"));
                }

                return null;
            }
        }

        /// <summary>
        /// Only the v2 SDK keys are consulted, Wow6432Node first, and both read SetupPath.
        /// </summary>
        public static string P3Dv2SDKPath
        {
            get
            {
                Microsoft.Win32.RegistryKey registry;

                // on 64-bit machines Prepar3D v2 SDK is under ...Wow6432Node...
                // on 32-bit machines it is under ...CurrentVersion...
                registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Lockheed Martin\Prepar3D v2 SDK");
                if (registry != null)
                {
                    if (registry.GetValue("SetupPath") != null)
                        return TrimSlashes((string)registry.GetValue("SetupPath"));
                }
                registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Lockheed Martin\Prepar3D v2 SDK");
                if (registry != null)
                {
                    if (registry.GetValue("SetupPath") != null)
                        return TrimSlashes((string)registry.GetValue("SetupPath"));
                }

                return null;
            }
        }

        /// <summary>
        /// Reads EXE Path under LocalMachine, trying the Wow6432Node view first. The lowercase
        /// spelling of the second key still matches, because registry key names are
        /// case-insensitive.
        /// </summary>
        public static string FS2004Path
        {
            get
            {
                Microsoft.Win32.RegistryKey registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Microsoft Games\Flight Simulator\9.0");
                if (registry != null)
                {
                    if (registry.GetValue("EXE Path") != null)
                        return TrimSlashes((string)registry.GetValue("EXE Path"));
                }

                registry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Microsoft Games\flight simulator\9.0");
                if (registry != null)
                {
                    if (registry.GetValue("EXE Path") != null)
                        return TrimSlashes((string)registry.GetValue("EXE Path"));
                }

                return null;
            }
        }

    }
}
