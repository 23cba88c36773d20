/*
 * Exposes the simulator install folders and tool file paths held in FSUtilsSettings.Default as
 * attributed properties that a property grid can show and edit. Every getter and setter reads or
 * writes that shared settings object directly. AutoDetectSettings fills in any stored folder or
 * file that is missing on disk, using values read through FsRegistry or UserCfgOpt. Reset restores
 * the defaults and then runs that detection. DetectFsFolder maps a file path back to a simulator
 * version by comparing it with these folders, and GetFsFolder goes the other way. Edits are
 * written out by calling the static Save, which forwards to the settings object.
 */
using System;
using System.IO;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using EvviRex.Interfaces;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// Holds no state of its own, so two instances see and change the same values because every
    /// property goes through FSUtilsSettings.Default.
    /// </summary>
    public class FsUtilsSettingsWrapper : ISettingsWrapper
    {
        /// <summary>
        /// Order matters: defaults are restored first, so detection runs against the default paths
        /// and replaces any default folder that does not exist. MakeMdlPartsPath and
        /// PreferredFsVersion are not touched by detection and stay at their defaults.
        /// </summary>
        public void Reset()
        {
            FSUtilsSettings.Default.Reset();
            AutoDetectSettings();
        }

        /// <summary>
        /// Static because the wrapper keeps no state; it persists whatever any instance has set,
        /// including auto-detected paths.
        /// </summary>
        public static void Save()
        {
            FSUtilsSettings.Default.Save();
        }

        private bool FolderMatch(string filePath, string fsPath)
        {
            // An empty configured folder never matches; otherwise an unset path would match every
            // file, since every string starts with the empty string. The check is a
            // case-insensitive text prefix with no separator test, so "C:\Sim" also matches
            // "C:\Sim2\a.mdl".
            return (fsPath.Length > 0)
                   && (filePath.StartsWith(fsPath, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Folders are tested in a fixed order, and the first one that is a prefix of the file path
        /// wins. When one configured folder lies inside another, the one tested earlier decides.
        /// For example, with FsxPath "D:\FSX" and FsxSePath "D:\FSX\SE", a file under D:\FSX\SE\
        /// reports FSX.
        /// </summary>
        public FsVersion DetectFsFolder(string filename)
        {
            if (FolderMatch(filename, Fs2004Path))
            {
                return FsVersion.FS2004;
            }

            if (FolderMatch(filename, FsxPath))
            {
                return FsVersion.FSX;
            }

            if (FolderMatch(filename, FsxSePath))
            {
                return FsVersion.FSX_SteamEdition;
            }

            if (FolderMatch(filename, P3DPath))
            {
                return FsVersion.Prepar3D;
            }

            if (FolderMatch(filename, P3Dv2Path))
            {
                return FsVersion.Prepar3Dv2;
            }

            if (FolderMatch(filename, P3Dv3Path))
            {
                return FsVersion.Prepar3Dv3;
            }

            if (FolderMatch(filename, P3Dv4Path))
            {
                return FsVersion.Prepar3Dv4;
            }

            if (FolderMatch(filename, P3Dv5Path))
            {
                return FsVersion.Prepar3Dv5;
            }

            if (FolderMatch(filename, P3Dv6Path))
            {
                return FsVersion.Prepar3Dv6;
            }

            if (FolderMatch(filename, MsfsPath))
            {
                return FsVersion.MSFS;
            }

            // A file outside every configured folder gets the preferred version, read straight
            // from settings; this is the same value PreferredFsVersion returns.
            return FSUtilsSettings.Default.PreferredFSVersion;
        }
        public string GetFsFolder()
        {
            // Looks up the folder of the preferred version. The result is empty when that
            // version's path is unset or when the version has no branch below.
            return GetFsFolder(PreferredFsVersion);

        }
        /// <summary>
        /// Any version without a branch here gets an empty string.
        /// </summary>
        public string GetFsFolder(FsVersion version)
        {
            // Covers the same ten versions DetectFsFolder tests. FS2002 and Prepar3Dv44, which
            // MdlStatsReader can report, have no branch here.
            if (version == FsVersion.FS2004)
            {
                return Fs2004Path;
            }
            if (version == FsVersion.FSX)
            {
                return FsxPath;
            }
            if (version == FsVersion.FSX_SteamEdition)
            {
                return FsxSePath;
            }
            if (version == FsVersion.Prepar3D)
            {
                return P3DPath;
            }
            if (version == FsVersion.Prepar3Dv2)
            {
                return P3Dv2Path;
            }
            if (version == FsVersion.Prepar3Dv3)
            {
                return P3Dv3Path;
            }
            if (version == FsVersion.Prepar3Dv4)
            {
                return P3Dv4Path;
            }
            if (version == FsVersion.Prepar3Dv5)
            {
                return P3Dv5Path;
            }
            if (version == FsVersion.Prepar3Dv6)
            {
                return P3Dv6Path;
            }
            if (version == FsVersion.MSFS)
            {
                return MsfsPath;
            }
            return string.Empty;
        }
        /// <summary>
        /// A ModelDefPath whose file exists is kept. Otherwise the first SDK root that is non-null,
        /// in the order FSX, P3D v2, v4, v5, v6, is used, with that SDK's own relative path to
        /// modeldef.xml appended. FSX nests it under environment kit\modeling sdk\bin, v2 under
        /// modeling sdk\bin, and v4 to v6 under modeling\3ds max\bin. The built path is not checked
        /// for existence. If no root is found, the old value stays.
        /// </summary>
        private void AutoDetectModelDefPath()
        {
            if (!File.Exists(ModelDefPath))
            {
                if (FsRegistry.FSXSDKPath != null)
                {
                    ModelDefPath = FsRegistry.FSXSDKPath + "\\environment kit\\modeling sdk\\bin\\modeldef.xml";
                }
                else if (FsRegistry.P3Dv2SDKPath != null)
                {
                    ModelDefPath = FsRegistry.P3Dv2SDKPath + "\\modeling sdk\\bin\\modeldef.xml";
                }
                else if (FsRegistry.P3Dv4SDKPath != null)
                {
                    ModelDefPath = FsRegistry.P3Dv4SDKPath + "\\modeling\\3ds max\\bin\\modeldef.xml";
                }
                else if (FsRegistry.P3Dv5SDKPath != null)
                {
                    ModelDefPath = FsRegistry.P3Dv5SDKPath + "\\modeling\\3ds max\\bin\\modeldef.xml";
                }
                else if (FsRegistry.P3Dv6SDKPath != null)
                {
                    ModelDefPath = FsRegistry.P3Dv6SDKPath + "\\modeling\\3ds max\\bin\\modeldef.xml";
                }
            }
        }
        private void AutoDetectFsxPath()
        {
            // Each folder is handled on its own. A stored path that exists as a directory is kept,
            // and a missing one is replaced only when FsRegistry gives a non-null value. A null or
            // empty stored path counts as missing, because Directory.Exists returns false for it.
            if (!Directory.Exists(FsxPath))
            {
                if (FsRegistry.FSXPath != null)
                {
                    FsxPath = FsRegistry.FSXPath;
                }
            }

            if (!Directory.Exists(FsxSePath))
            {
                if (FsRegistry.FSXSEPath != null)
                {
                    FsxSePath = FsRegistry.FSXSEPath;
                }
            }
        }
        private void AutoDetectP3DPath()
        {
            // Same keep-if-exists rule as AutoDetectFsxPath, applied to each of the six P3D
            // folders independently, so detecting one version does not affect the others.
            if (!Directory.Exists(P3DPath))
            {
                if (FsRegistry.P3DPath != null)
                {
                    P3DPath = FsRegistry.P3DPath;
                }
            }

            if (!Directory.Exists(P3Dv2Path))
            {
                if (FsRegistry.P3Dv2Path != null)
                {
                    P3Dv2Path = FsRegistry.P3Dv2Path;
                }
            }

            if (!Directory.Exists(P3Dv3Path))
            {
                if (FsRegistry.P3Dv3Path != null)
                {
                    P3Dv3Path = FsRegistry.P3Dv3Path;
                }
            }
            if (!Directory.Exists(P3Dv4Path))
            {
                if (FsRegistry.P3Dv4Path != null)
                {
                    P3Dv4Path = FsRegistry.P3Dv4Path;
                }
            }

            if (!Directory.Exists(P3Dv5Path))
            {
                if (FsRegistry.P3Dv5Path != null)
                {
                    P3Dv5Path = FsRegistry.P3Dv5Path;
                }
            }
            if (!Directory.Exists(P3Dv6Path))
            {
                if (FsRegistry.P3Dv6Path != null)
                {
                    P3Dv6Path = FsRegistry.P3Dv6Path;
                }
            }
        }
        private void AutoDetectMsfsPath()
        {
            // The MSFS folder comes from UserCfgOpt.InstalledPackagesPath rather than FsRegistry,
            // under the same keep-if-exists rule.
            if (!Directory.Exists(MsfsPath))
            {
                if (UserCfgOpt.InstalledPackagesPath != null)
                {
                    MsfsPath = UserCfgOpt.InstalledPackagesPath;
                }
            }
        }
        private void AutoDetectFs2004Path()
        {
            // Same rule for FS2004: an existing folder is kept, and a missing one is filled only
            // from a non-null detected value.
            if (!Directory.Exists(Fs2004Path))
            {
                if (FsRegistry.FS2004Path != null)
                {
                    Fs2004Path = FsRegistry.FS2004Path;
                }
            }
        }
        /// <summary>
        /// Public so callers can rerun detection without resetting. Each step only fills gaps, so a
        /// second run changes nothing unless the folders on disk or the detected values have
        /// changed.
        /// </summary>
        public void AutoDetectSettings()
        {
            // ModelDefPath is detected first, but it reads FsRegistry SDK roots rather than the
            // folder properties, so its place in this order does not change its result.
            AutoDetectModelDefPath();
            AutoDetectFs2004Path();
            AutoDetectFsxPath();
            AutoDetectP3DPath();
            AutoDetectMsfsPath();
        }

        #region Properties

        /// <summary>
        /// The folder where FS2004 is installed
        /// </summary>
        [Description("The folder where FS2004 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string Fs2004Path
        {
            // Reads and writes pass straight through to the shared settings object, so a value set
            // here is seen at once by DetectFsFolder and GetFsFolder.
            get => FSUtilsSettings.Default.FS2004Path;
            set => FSUtilsSettings.Default.FS2004Path = value;
        }
        /// <summary>
        /// The folder where FSX is installed
        /// </summary>
        [Description("The folder where FSX is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string FsxPath
        {
            get => FSUtilsSettings.Default.FSXPath;
            set => FSUtilsSettings.Default.FSXPath = value;
        }

        /// <summary>
        /// The folder where FSX Steam Edition is installed
        /// </summary>
        [Description("The folder where FSX Steam Edition is installed")]
        [Category("FS")]
        [Browsable(false)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string FsxSePath
        {
            // Browsable(false) keeps this folder out of the property grid, so users cannot edit it
            // there; AutoDetectFsxPath fills it.
            get => FSUtilsSettings.Default.FSXSEPath;
            set => FSUtilsSettings.Default.FSXSEPath = value;
        }

        /// <summary>
        /// The folder where P3D v2 is installed
        /// </summary>
        [Description("The folder where P3D v2 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3Dv2Path
        {
            get => FSUtilsSettings.Default.P3Dv2Path;
            set => FSUtilsSettings.Default.P3Dv2Path = value;
        }

        /// <summary>
        /// The folder where P3D v3 is installed
        /// </summary>
        [Description("The folder where P3D v3 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3Dv3Path
        {
            get => FSUtilsSettings.Default.P3Dv3Path;
            set => FSUtilsSettings.Default.P3Dv3Path = value;
        }

        /// <summary>
        /// The folder where P3D v4 is installed
        /// </summary>
        [Description("The folder where P3D v4 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3Dv4Path
        {
            get => FSUtilsSettings.Default.P3Dv4Path;
            set => FSUtilsSettings.Default.P3Dv4Path = value;
        }

        /// <summary>
        /// The folder where P3D v5 is installed
        /// </summary>
        [Description("The folder where P3D v5 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3Dv5Path
        {
            get => FSUtilsSettings.Default.P3Dv5Path;
            set => FSUtilsSettings.Default.P3Dv5Path = value;
        }

        /// <summary>
        /// The folder where P3D v6 is installed
        /// </summary>
        [Description("The folder where P3D v6 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3Dv6Path
        {
            get => FSUtilsSettings.Default.P3Dv6Path;
            set => FSUtilsSettings.Default.P3Dv6Path = value;
        }

        /// <summary>
        /// The folder where P3D v1 is installed
        /// </summary>
        [Description("The folder where P3D v1 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3DPath
        {
            // Although it is declared after the later versions, DetectFsFolder tests this folder
            // before P3Dv2Path.
            get => FSUtilsSettings.Default.P3DPath;
            set => FSUtilsSettings.Default.P3DPath = value;
        }

        /// <summary>
        /// The folder where MSFS is installed (folder containing Official and Community folders).
        /// </summary>
        [Description("The folder where MSFS is installed (folder containing Official and Community folders).")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string MsfsPath
        {
            get => FSUtilsSettings.Default.MSFSPath;
            set => FSUtilsSettings.Default.MSFSPath = value;
        }

        /// <summary>
        /// Define which version of FS is the prime target
        /// </summary>
        [Description("Define which version of FS is the prime target")]
        [Category("FS")]
        [Browsable(true)]
        public FsVersion PreferredFsVersion
        {
            // Serves both as the fallback in DetectFsFolder and as the version chosen by the
            // parameterless GetFsFolder.
            get => FSUtilsSettings.Default.PreferredFSVersion;
            set => FSUtilsSettings.Default.PreferredFSVersion = value;
        }

        /// <summary>
        /// The path to the FSX ModelDef.xml file
        /// </summary>
        [Description("The path to the FSX ModelDef.xml file")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string ModelDefPath
        {
            // Edited with a file picker rather than a folder picker. AutoDetectModelDefPath
            // overwrites it whenever the file it names does not exist.
            get => FSUtilsSettings.Default.ModelDefPath;
            set => FSUtilsSettings.Default.ModelDefPath = value;
        }

        /// <summary>
        /// The path to the FS2004 MakeMdl.parts.xml file
        /// </summary>
        [Description("The path to the FS2004 MakeMdl.parts.xml file")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string MakeMdlPartsPath
        {
            // No detection step sets this path; it keeps whatever was set or the settings default.
            get => FSUtilsSettings.Default.MakeMdlPartsPath;
            set => FSUtilsSettings.Default.MakeMdlPartsPath = value;
        }

        #endregion Properties
    }
}
