/*
 * Finds the simulator's installed-packages folder by reading the InstalledPackagesPath line from a
 * UserCfg.opt file, for two simulator editions. Each public property passes a store package name
 * and a Steam folder name to the two-argument overload, which picks a config file, and the
 * one-argument overload scans that file line by line. The result is null when neither file exists
 * or no line matches.
 */
using System;
using System.IO;

namespace EvviRex.Utils.FS
{
    /// <summary>
    ///     General class for operations on the UserCfg.opt file.
    /// </summary>
    public static class UserCfgOpt
    {
        /// <summary>
        /// The first line that starts with the key wins, and the match is case-sensitive.
        /// Substring(21) drops the 21-character key, so InstalledPackagesPath "C:\Packages" gives
        /// C:\Packages.
        /// </summary>
        private static string FindInstalledPackagesPath(string filename)
        {
            var sr = new StreamReader(filename);

            while (!sr.EndOfStream)
            {
                var line = sr.ReadLine();
                if (line.StartsWith("InstalledPackagesPath"))
                {
                    sr.Close();
                    return line.Substring(21).Trim().Trim('"');
                }
            }

            sr.Close();

            return null;
        }

        /// <summary>
        /// Evaluated on every access, so each read opens and scans the file again.
        /// </summary>
        public static string Msfs2020InstalledPackagesPath =>
            FindInstalledPackagesPath("Microsoft.FlightSimulator_8wekyb3d8bbwe", "Microsoft Flight Simulator");

        public static string Msfs2024InstalledPackagesPath =>
            FindInstalledPackagesPath("Microsoft.Limitless_8wekyb3d8bbwe", "Microsoft Flight Simulator 2024");

        /// <summary>
        /// Looks in the UserCfg.opt of the store app package first, then in the one of the Steam
        /// install (a folder under the roaming application data).
        /// </summary>
        private static string FindInstalledPackagesPath(string storePackage, string steamFolder)
        {
                var userFilepathStoreApp = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Packages\" + storePackage + @"\LocalCache\UserCfg.opt");
                var userFilepath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), steamFolder + @"\UserCfg.opt");

                // Once the store file exists, the Steam file is never checked, even when the store
                // file has no matching line.
                if (File.Exists(userFilepathStoreApp))
                {
                    return FindInstalledPackagesPath(userFilepathStoreApp);
                }

                if (File.Exists(userFilepath))
                {
                    return FindInstalledPackagesPath(userFilepath);
                }

                return null;
        }
    }
}
