/*
 * Looks up install and SDK folders of several flight simulators, reading registry values for most
 * and the MSFS_SDK and MSFS2024_SDK environment variables for the two MSFS SDK paths. Every
 * property reads afresh on each access, returns the first value found under its keys in a fixed
 * order, passes registry values through TrimSlashesAndZero, and returns null when nothing is
 * found. Install paths other than FS2004 come from the current user hive; SDK paths and the FS2004
 * path come from the local machine hive.
 */
using System;
using Microsoft.Win32;

namespace EvviRex.Utils.FS;

/// <summary>
/// This static class connects to the Windows registry and tries to
/// read the installation path of Microsoft flight simulator.
/// </summary>
public static class FsRegistry
{
    /// <summary>
    /// Trims trailing backslashes and zeros from a path.
    /// </summary>
    private static string TrimSlashesAndZero(string path)
    {
        // Removes any run of trailing backslashes and NUL characters, e.g. 'C:\Games\FSX\'
        // followed by a NUL becomes 'C:\Games\FSX'.
        char[] chars = new char[] { '\\', '\0' };

        return path.TrimEnd(chars);
    }

    /// <summary>
    /// Gets the MSFS/Flight Simulator X path from the registry.
    /// </summary>
    public static string FSXPath
    {
        get 
        {
            // GetValue returns object, so the string cast throws InvalidCastException if AppPath
            // holds a non-string value such as a DWORD.
            var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Microsoft Games\Flight Simulator\10.0");
            if (registryKey?.GetValue("AppPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("AppPath")!);
            }
            else
            {
                // Without AppPath under the Flight Simulator 10.0 key the Steam Edition key is
                // consulted, so null comes back when neither exists; the null-forgiving operator
                // does not change the value.
                return FSXSEPath!;
            }
        }
    }

    /// <summary>
    /// Gets the MSFS/Flight Simulator X Steam path from the registry.
    /// </summary>
    public static string? FSXSEPath
    {
        get 
        {
            var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Microsoft Games\Flight Simulator - Steam Edition\10.0");
            if (registryKey?.GetValue("AppPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("AppPath")!);
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the Prepar3D path from the registry.
    /// </summary>
    public static string? P3DPath
    {
        get 
        {
            // This key spells the vendor segment 'LockheedMartin' without a space, while the
            // versioned keys below use 'Lockheed Martin', so the two lead to different registry
            // paths.
            var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\LockheedMartin\Prepar3d");
            if (registryKey?.GetValue("AppPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("AppPath")!);
            }

            return null;
        }
    }

    /// <summary>
    /// Reads AppPath for Prepar3D v2 from the current user hive, or null if the key or value is
    /// absent.
    /// </summary>
    public static string? P3Dv2Path
    {
        get 
        {
            var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Lockheed Martin\Prepar3d v2");
            if (registryKey?.GetValue("AppPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("AppPath")!);
            }

            return null;
        }
    }

    /// <summary>
    /// Same pattern as P3Dv2Path, under the v3 key.
    /// </summary>
    public static string? P3Dv3Path
    {
        get 
        {
            var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Lockheed Martin\Prepar3d v3");
            if (registryKey?.GetValue("AppPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("AppPath")!);
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the Prepar3D v4 path from the registry.
    /// </summary>
    public static string? P3Dv4Path
    {
        get 
        { 
            // The v4, v5 and v6 install paths use the default registry view, unlike their SDK
            // counterparts below, which force the 64-bit view.
            var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Lockheed Martin\Prepar3d v4");
            if (registryKey?.GetValue("AppPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("AppPath")!);
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the Prepar3D v5 path from the registry.
    /// </summary>
    public static string? P3Dv5Path
    {
        get 
        { 
            var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Lockheed Martin\Prepar3d v5");
            if (registryKey?.GetValue("AppPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("AppPath")!);
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the Prepar3D v6 path from the registry.
    /// </summary>
    public static string? P3Dv6Path
    {
        get 
        { 
            var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Lockheed Martin\Prepar3d v6");
            if (registryKey?.GetValue("AppPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("AppPath")!);
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the MSFS SDK path from the environment.
    /// </summary>
    public static string Msfs2020SdkPath
    {
        // GetEnvironmentVariable returns null when MSFS_SDK is unset; the null-forgiving operator
        // leaves that null in place, and no trailing separator is trimmed here.
        get { return Environment.GetEnvironmentVariable("MSFS_SDK")!; }
    }

    /// <summary>
    /// Gets the MSFS-2024 SDK path from the environment.
    /// </summary>
    public static string Msfs2024SdkPath
    {
        // Same as Msfs2020SdkPath but reading MSFS2024_SDK.
        get { return Environment.GetEnvironmentVariable("MSFS2024_SDK")!; }
    }

    /// <summary>
    /// Gets the MSFS/Flight Simulator X SDK path from the registry.
    /// </summary>
    public static string? FSXSDKPath
    {
        get 
        {
            // Prepar3D SDK keys are checked before the Flight Simulator X SDK keys, so a machine
            // with both returns the Prepar3D SetupPath; in each pair the Wow6432Node key comes
            // first.
            var registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\LockheedMartin\Prepar3D_SDK");
            if (registryKey?.GetValue("SetupPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("SetupPath")!);
            }

            // Native-path fallback for a Prepar3D SDK registered outside Wow6432Node.
            registryKey = Registry.LocalMachine.OpenSubKey(@"Software\LockheedMartin\Prepar3D_SDK");
            if (registryKey?.GetValue("SetupPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("SetupPath")!);
            }

            // The Flight Simulator X SDK keys store the folder under SdkRootdir rather than
            // SetupPath.
            registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Microsoft Games\Flight Simulator X SDK");
            if (registryKey?.GetValue("SdkRootdir") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("SdkRootdir")!);
            }

            registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Microsoft Games\Flight Simulator X SDK");
            if (registryKey?.GetValue("SdkRootdir") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("SdkRootdir")!);
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the Prepar3Dv2 SDK path from the registry.
    /// </summary>
    public static string? P3Dv2SDKPath
    {
        get
        {
            // Falls through the v2 keys to the v3 SDK keys, so with only the v3 SDK registered
            // this returns the v3 setup path.
            var registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Lockheed Martin\Prepar3D v2 SDK");
            if (registryKey?.GetValue("SetupPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("SetupPath")!);
            }

            registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Lockheed Martin\Prepar3D v2 SDK");
            if (registryKey?.GetValue("SetupPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("SetupPath")!);
            }

            registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Lockheed Martin\Prepar3D v3 SDK");
            if (registryKey?.GetValue("SetupPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("SetupPath")!);
            }

            registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Lockheed Martin\Prepar3D v3 SDK");
            if (registryKey?.GetValue("SetupPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("SetupPath")!);
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the Prepar3Dv4 SDK path from the registry.
    /// </summary>
    public static string? P3Dv4SDKPath
    {
        get
        {
            // Opening the 64-bit view explicitly keeps a 32-bit process from being redirected to
            // Wow6432Node, so the native key is read whatever the process bitness.
            var registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            var registryKey = registry.OpenSubKey(@"Software\Lockheed Martin\Prepar3D v4 SDK");
            if (registryKey?.GetValue("SetupPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("SetupPath")!);
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the Prepar3Dv5 SDK path from the registry.
    /// </summary>
    public static string? P3Dv5SDKPath
    {
        get
        {
            var registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            var registryKey = registry.OpenSubKey(@"Software\Lockheed Martin\Prepar3D v5 SDK");
            if (registryKey?.GetValue("SetupPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("SetupPath")!);
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the Prepar3Dv6 SDK path from the registry.
    /// </summary>
    public static string? P3Dv6SDKPath
    {
        get
        {
            var registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            var registryKey = registry.OpenSubKey(@"Software\Lockheed Martin\Prepar3D v6 SDK");
            if (registryKey?.GetValue("SetupPath") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("SetupPath")!);
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the MS Flight Simulator (2004) path from the registry.
    /// </summary>
    public static string? FS2004Path
    {
        get
        {
            // The value name here is 'EXE Path'; registry key names are case-insensitive, so the
            // lowercase 'flight simulator' below matches the same key name as this lookup, but
            // under the native path.
            var registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Microsoft Games\Flight Simulator\9.0");
            if (registryKey?.GetValue("EXE Path") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("EXE Path")!);
            }

            registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Microsoft Games\flight simulator\9.0");
            if (registryKey?.GetValue("EXE Path") != null)
            {
                return TrimSlashesAndZero((string)registryKey.GetValue("EXE Path")!);
            }

            return null;
        }
    }
}
