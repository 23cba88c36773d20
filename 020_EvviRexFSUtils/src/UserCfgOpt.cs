using System;
using System.IO;

namespace EvviRex.FSUtils
{
    /// <summary>
    ///     General class for operations on the UserCfg.opt file.
    /// </summary>
    public static class UserCfgOpt
    {
        /// <summary>
        /// Returns the value from the first line starting with the key. Substring(21) drops the
        /// 21-char key, then spaces and quotes are trimmed, so InstalledPackagesPath "D:\P" gives
        /// D:\P. Returns null if no line matches.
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

        public static string InstalledPackagesPath
        {
            get
            {
                var userFilepathStoreApp = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Packages\Microsoft.FlightSimulator_8wekyb3d8bbwe\LocalCache\UserCfg.opt");
                var userFilepath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft Flight Simulator\UserCfg.opt");

                // If this file exists but lacks the key, null is returned and the second file is
                // never checked.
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
}
