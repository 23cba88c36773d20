/*
 * Checks whether the runtime libraries needed for a given executable are installed, and collects a
 * message and download link in Errors for each one that is missing. CheckPrerequisites reads the
 * file's version string to pick a simulator generation. It then runs the redistributable check for
 * that generation and a DirectX check. An unrecognised version skips both checks and passes.
 */
using EvviRex.Utils;
using System.Collections.Generic;
using System.Diagnostics;

namespace EvviRex.FSUtils
{
    public class XtoMdlPrerequisites
    {
        /// <summary>
        /// Set by CheckRedistributable(FsVersion) before it calls the other overload, which reads
        /// it; calling that overload first would find it null.
        /// </summary>
        private RedistributablePackage _redistributablePackage;
        public bool CheckPrerequisites(string filename)
        {
            var version = CheckVersion(filename);
            if (version != FsVersion.unknown)
            {
                // Both results are stored in variables before the &&, so each check runs and
                // records its error even when the other has already failed.
                var redistributableFound = CheckRedistributable(version);
                var directXFound = CheckDirectX();
                return redistributableFound && directXFound;
            }
            return true;
        }

        private bool CheckDirectX()
        {
            DirectX directX = new DirectX();
            bool result = directX.CheckDirectX90cInstalled("XtoMDL");

            if (!result)
            {
                Errors.Add(directX.Error, @"https://www.microsoft.com/en-us/download/confirmation.aspx?id=8109");
            }
            return result;
        }

        private bool CheckRedistributable(RedistributablePackageVersion version,
            RedistributablePackageVersion version2 = RedistributablePackageVersion.None)
        {
            // version2 defaults to None and is passed to CheckInstalled unchanged; the download
            // link is taken for version alone.
            if (!_redistributablePackage.CheckInstalled(version, "XtoMDL", version2))
            {
                Errors.Add(_redistributablePackage.Error, _redistributablePackage.DownloadLink(version));
                return false;
            }
            return true;
        }

        private bool CheckRedistributable(FsVersion version)
        {
            _redistributablePackage = new RedistributablePackage();
            switch (version)
            {
                case FsVersion.FSX:
                    return CheckRedistributable(RedistributablePackageVersion.vs2005);
                case FsVersion.Prepar3Dv3:
                case FsVersion.Prepar3D:
                    return CheckRedistributable(RedistributablePackageVersion.vs2010);
                case FsVersion.Prepar3Dv4:
                case FsVersion.Prepar3Dv5:
                case FsVersion.Prepar3Dv6:
                    // Both calls run, as above, so each missing package leaves its own entry in
                    // Errors. Any other value, including unknown, falls out of the switch and
                    // passes.
                    bool vs2015Found = CheckRedistributable(RedistributablePackageVersion.vs2015);
                    bool vs2017Or2022Found = CheckRedistributable(RedistributablePackageVersion.vs2017, RedistributablePackageVersion.vs2022);
                    return vs2015Found && vs2017Or2022Found;
            }
            return true;
        }

        private static FsVersion CheckVersion(string filename)
        {
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(filename);
            if (info.FileVersion.StartsWith("10."))
                return FsVersion.FSX;
            if (info.FileVersion.StartsWith("0."))
                return FsVersion.Prepar3D;
            if (info.FileVersion.StartsWith("3."))
                return FsVersion.Prepar3Dv3;
            if (info.FileVersion.StartsWith("4."))
                return FsVersion.Prepar3Dv4;
            if (info.FileVersion.StartsWith("5."))
                return FsVersion.Prepar3Dv5;
            if (info.FileVersion.StartsWith("6."))
                return FsVersion.Prepar3Dv6;
            return FsVersion.unknown;
        }

        public Dictionary<string, string> Errors { get; } = new Dictionary<string, string>();
    }
}
