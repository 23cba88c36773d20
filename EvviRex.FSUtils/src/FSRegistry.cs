/*
 * Reads simulator install and SDK folder paths from the Windows registry. Each static property
 * opens one or more keys under HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE and reads one named value.
 * It passes the result through TrimSlashesAndZero and returns null when nothing is found. The
 * properties share no state and each read goes to the registry again, so they can be called in any
 * order and will reflect registry changes between calls. Properties with several candidate keys
 * try them in a fixed order and return the first hit, and FSXPath falls back to FSXSEPath.
 */
using Microsoft.Win32;
using System.IO;

namespace EvviRex.FSUtils {
    /// <summary>
    /// Provides access to MSFS installation path in registry
    /// </summary>
    public class FSRegistry {

        /// <summary>
        /// Removes every trailing backslash and NUL character, in any mix, and leaves the rest
        /// untouched. For example, "C:\Sim\\" followed by a NUL becomes "C:\Sim". Callers only pass
        /// values they have already checked for null, because a null path would throw here.
        /// </summary>
        private static string TrimSlashesAndZero(string path) {
            return path.TrimEnd(new char[] { '\\', '\0' });
        }

        /// <summary>
        /// FSX Path, FSX-SE Path if not found
        /// </summary>
        public static string FSXPath {
            get {
                // OpenSubKey returns null when the key does not exist, so the null check must come
                // before GetValue. The (string) cast assumes the value is stored as a string; a
                // value of another registry type makes the cast throw instead of returning null.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Microsoft Games\Flight Simulator\10.0");
                if (key != null && key.GetValue("AppPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("AppPath"));
                }
                // Falls back to the other edition's key, so this property returns null only when
                // neither key has AppPath.
                return FSXSEPath;
            }
        }

        /// <summary>
        /// FSX-SE Path, None if not found
        /// </summary>
        public static string FSXSEPath {
            get {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Microsoft Games\Flight Simulator - Steam Edition\10.0");
                if (key != null && key.GetValue("AppPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("AppPath"));
                }
                return null;
            }
        }

        /// <summary>
        /// P3D Path, None if not found
        /// </summary>
        public static string P3DPath {
            get {
                // The path segment after Software has no space here, unlike the versioned
                // properties below, so this property reads a different key from any of them.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\LockheedMartin\Prepar3d");
                if (key != null && key.GetValue("AppPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("AppPath"));
                }
                return null;
            }
        }

        /// <summary>
        /// P3D Version 2 Path, None if not found
        /// </summary>
        public static string P3Dv2Path {
            get {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Lockheed Martin\Prepar3d v2");
                if (key != null && key.GetValue("AppPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("AppPath"));
                }
                return null;
            }
        }

        /// <summary>
        /// P3D Version 3 Path, None if not found
        /// </summary>
        public static string P3Dv3Path {
            get {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Lockheed Martin\Prepar3d v3");
                if (key != null && key.GetValue("AppPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("AppPath"));
                }
                return null;
            }
        }

        /// <summary>
        /// P3D Version 4 Path, None if not found
        /// </summary>
        public static string P3Dv4Path {
            get {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Lockheed Martin\Prepar3d v4");
                if (key != null && key.GetValue("AppPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("AppPath"));
                }
                return null;
            }
        }

        /// <summary>
        /// P3D Version 5 Path, None if not found
        /// </summary>
        public static string P3Dv5Path {
            get {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Lockheed Martin\Prepar3d v5");
                if (key != null && key.GetValue("AppPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("AppPath"));
                }
                return null;
            }
        }

        /// <summary>
        /// FSX SDK Path, None if not found
        /// </summary>
        public static string FSXSDKPath {
            get {
                // The SDK location is searched in four steps, and the first key that holds the
                // named value wins. The first two steps read SetupPath, first from the Wow6432Node
                // branch where 32-bit entries live on 64-bit Windows, then from the plain branch.
                // The last two steps read SdkRootdir from a different key in the same two
                // branches. If both kinds of entry exist, the SetupPath one is returned.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\LockheedMartin\Prepar3D_SDK");
                if (key != null && key.GetValue("SetupPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("SetupPath"));
                }
                key = Registry.LocalMachine.OpenSubKey(@"Software\LockheedMartin\Prepar3D_SDK");
                if (key != null && key.GetValue("SetupPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("SetupPath"));
                }
                // From here on the value name changes from SetupPath to SdkRootdir, matching the
                // different key.
                key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Microsoft Games\Flight Simulator X SDK");
                if (key != null && key.GetValue("SdkRootdir") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("SdkRootdir"));
                }
                key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Microsoft Games\Flight Simulator X SDK");
                if (key != null && key.GetValue("SdkRootdir") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("SdkRootdir"));
                }
                return null;
            }
        }

        /// <summary>
        /// P3D Version 2 SDK Path, None if not found
        /// </summary>
        public static string P3Dv2SDKPath {
            get {
                // Checks the v2 SDK keys first and then the v3 SDK keys, each in the 32-bit branch
                // before the plain one. On a machine with only the v3 SDK this therefore returns
                // the v3 path.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Lockheed Martin\Prepar3D v2 SDK");
                if (key != null && key.GetValue("SetupPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("SetupPath"));
                }
                key = Registry.LocalMachine.OpenSubKey(@"Software\Lockheed Martin\Prepar3D v2 SDK");
                if (key != null && key.GetValue("SetupPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("SetupPath"));
                }
                key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Lockheed Martin\Prepar3D v3 SDK");
                if (key != null && key.GetValue("SetupPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("SetupPath"));
                }
                key = Registry.LocalMachine.OpenSubKey(@"Software\Lockheed Martin\Prepar3D v3 SDK");
                if (key != null && key.GetValue("SetupPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("SetupPath"));
                }
                return null;
            }
        }

        /// <summary>
        /// P3D Version 4 SDK Path, None if not found
        /// </summary>
        public static string P3Dv4SDKPath {
            get {
                // Opening the base key with the 64-bit view reads the native branch even from a
                // 32-bit process, which would otherwise be redirected to Wow6432Node. That is why
                // there is no separate Wow6432Node lookup here.
                RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"Software\Lockheed Martin\Prepar3D v4 SDK");
                if (key != null && key.GetValue("SetupPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("SetupPath"));
                }
                return null;
            }
        }

        /// <summary>
        /// P3D Version 5 SDK Path, None if not found
        /// </summary>
        public static string P3Dv5SDKPath {
            get {
                // Same 64-bit view lookup as the v4 SDK property, with only the key name changed.
                RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"Software\Lockheed Martin\Prepar3D v5 SDK");
                if (key != null && key.GetValue("SetupPath") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("SetupPath"));
                }
                return null;
            }
        }

        /// <summary>
        /// FS2004 Path, None if not found
        /// </summary>
        public static string FS2004Path {
            get {
                // The value name contains a space, "EXE Path", unlike the AppPath and SetupPath
                // values used above. The 32-bit branch is tried before the plain one.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Microsoft Games\Flight Simulator\9.0");
                if (key != null && key.GetValue("EXE Path") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("EXE Path"));
                }
                // The lowercase spelling still matches, because registry key names are
                // case-insensitive.
                key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Microsoft Games\flight simulator\9.0");
                if (key != null && key.GetValue("EXE Path") != null) {
                    return TrimSlashesAndZero((string)key.GetValue("EXE Path"));
                }
                return null;
            }
        }
    }
}
