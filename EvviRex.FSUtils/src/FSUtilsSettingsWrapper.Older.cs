/*
 * Exposes the persisted FSUtilsSettings.Default values as properties that a PropertyGrid can show
 * and edit, and fills in simulator and SDK paths from registry and user config lookups. Every
 * property reads and writes FSUtilsSettings.Default directly, so all instances share the same
 * state, and changes are stored only when Save is called. AutoDetectSettings runs the individual
 * detectors, and each one replaces a path only when the current path does not exist on disk and a
 * lookup value is present. DetectFSFolder and GetFSFolder then map between file locations,
 * simulator versions and the configured folders.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.IO;

namespace EvviRex.FSUtils
{
    public class FSUtilsSettingsWrapper
    {
        /// <summary>
        /// Restores the defaults and then auto-detects over them; neither step persists, so call
        /// Save afterwards to keep the result.
        /// </summary>
        public void Reset()
        {
            FSUtilsSettings.Default.Reset();
            AutoDetectSettings();
        }

        /// <summary>
        /// Static because it saves the shared default settings instance, not state held by a
        /// wrapper.
        /// </summary>
        public static void Save()
        {
            FSUtilsSettings.Default.Save();
        }

        /// <summary>
        /// Compares the lower-cased file name with each configured folder as a plain string prefix,
        /// in the fixed order FS2004, FSX, FSX Steam Edition, P3D v1 to v5, MSFS, and returns the
        /// first match. Empty folders are skipped so they cannot match every path. Because the
        /// first match wins, with FSXPath "C:\Sim" and P3Dv4Path "C:\Sim\P3D" a file under
        /// "C:\Sim\P3D" returns FSX. Files under none of the folders get PreferredFSVersion.
        /// </summary>
        public FSVersion DetectFSFolder(string filename)
        {
            // Lower-casing both sides makes the prefix test case-insensitive.
            string fn = filename.ToLower();
            if ((FS2004Path.Length > 0) && fn.StartsWith(FS2004Path.ToLower()))
            {
                return FSVersion.FS2004;
            }
            else if ((FSXPath.Length > 0) && fn.StartsWith(FSXPath.ToLower()))
            {
                return FSVersion.FSX;
            }
            else if ((FSXSEPath.Length > 0) && fn.StartsWith(FSXSEPath.ToLower()))
            {
                return FSVersion.FSX_SteamEdition;
            }
            else if ((P3DPath.Length > 0) && fn.StartsWith(P3DPath.ToLower()))
            {
                return FSVersion.Prepar3D;
            }
            else if ((P3Dv2Path.Length > 0) && fn.StartsWith(P3Dv2Path.ToLower()))
            {
                return FSVersion.Prepar3Dv2;
            }
            else if ((P3Dv3Path.Length > 0) && fn.StartsWith(P3Dv3Path.ToLower()))
            {
                return FSVersion.Prepar3Dv3;
            }
            else if ((P3Dv4Path.Length > 0) && fn.StartsWith(P3Dv4Path.ToLower()))
            {
                return FSVersion.Prepar3Dv4;
            }
            else if ((P3Dv5Path.Length > 0) && fn.StartsWith(P3Dv5Path.ToLower()))
            {
                return FSVersion.Prepar3Dv5;
            }
            else if ((MSFSPath.Length > 0) && fn.StartsWith(MSFSPath.ToLower()))
            {
                return FSVersion.MSFS;
            }
            else
            {
                return FSUtilsSettings.Default.PreferredFSVersion;
            }
        }

        /// <summary>
        /// The reverse of DetectFSFolder. It returns the stored string unchanged, so the result may
        /// be empty or name a folder that does not exist.
        /// </summary>
        public string GetFSFolder(FSVersion version)
        {
            switch (version)
            {
                case FSVersion.FS2004:
                    {
                        return FS2004Path;
                    }
                case FSVersion.FSX:
                    {
                        return FSXPath;
                    }
                case FSVersion.Prepar3D:
                    {
                        return P3DPath;
                    }
                case FSVersion.Prepar3Dv2:
                    {
                        return P3Dv2Path;
                    }
                case FSVersion.Prepar3Dv3:
                    {
                        return P3Dv3Path;
                    }
                case FSVersion.Prepar3Dv4:
                    {
                        return P3Dv4Path;
                    }
                case FSVersion.Prepar3Dv5:
                    {
                        return P3Dv5Path;
                    }
                case FSVersion.MSFS:
                    {
                        return MSFSPath;
                    }
                case FSVersion.FSX_SteamEdition:
                    {
                        return FSXSEPath;
                    }
                default:
                    {
                        // Any other version gets an empty string.
                        return string.Empty;
                    }
            }
        }

        /// <summary>
        /// Runs only when ModelDefPath is not an existing file. The first registered SDK in the
        /// order FSX, P3D v2, P3D v4, P3D v5 supplies the path, and each SDK keeps modeldef.xml in
        /// a different subfolder. If none is registered, the old value stays.
        /// </summary>
        private void AutoDetectModelDefPath()
        {
            // Auto detect ModelDef.xml path if unset
            if (!File.Exists(ModelDefPath))
            {
                if (FSRegistry.FSXSDKPath != null)
                {
                    ModelDefPath = FSRegistry.FSXSDKPath + @"\environment kit\modeling sdk\bin\modeldef.xml";
                }
                else if (FSRegistry.P3Dv2SDKPath != null)
                {
                    ModelDefPath = FSRegistry.P3Dv2SDKPath + @"\modeling sdk\bin\modeldef.xml";
                }
                else if (FSRegistry.P3Dv4SDKPath != null)
                {
                    ModelDefPath = FSRegistry.P3Dv4SDKPath + @"\modeling\3ds max\bin\modeldef.xml";
                }
                else if (FSRegistry.P3Dv5SDKPath != null)
                {
                    ModelDefPath = FSRegistry.P3Dv5SDKPath + @"\modeling\3ds max\bin\modeldef.xml";
                }
            }
        }

        /// <summary>
        /// FSX and FSX Steam Edition are checked independently, and a folder that already exists is
        /// kept even if the registry points elsewhere.
        /// </summary>
        private void AutoDetectFSXPath()
        {
            // Auto detect FSX path if unset
            if (!Directory.Exists(FSXPath))
            {
                if (FSRegistry.FSXPath != null)
                {
                    FSXPath = FSRegistry.FSXPath;
                }
            }
            if (!Directory.Exists(FSXSEPath))
            {
                if (FSRegistry.FSXSEPath != null)
                {
                    FSXSEPath = FSRegistry.FSXSEPath;
                }
            }
        }

        /// <summary>
        /// Each of the five P3D folders is checked and filled on its own, so a missing registry
        /// value for one version does not stop the others from being set.
        /// </summary>
        private void AutoDetectP3DPath()
        {
            // Auto-detect P3D paths
            if (!Directory.Exists(P3DPath))
            {
                if (FSRegistry.P3DPath != null)
                {
                    P3DPath = FSRegistry.P3DPath;
                }
            }
            if (!Directory.Exists(P3Dv2Path))
            {
                if (FSRegistry.P3Dv2Path != null)
                {
                    P3Dv2Path = FSRegistry.P3Dv2Path;
                }
            }
            if (!Directory.Exists(P3Dv3Path))
            {
                if (FSRegistry.P3Dv3Path != null)
                {
                    P3Dv3Path = FSRegistry.P3Dv3Path;
                }
            }
            if (!Directory.Exists(P3Dv4Path))
            {
                if (FSRegistry.P3Dv4Path != null)
                {
                    P3Dv4Path = FSRegistry.P3Dv4Path;
                }
            }
            if (!Directory.Exists(P3Dv5Path))
            {
                if (FSRegistry.P3Dv5Path != null)
                {
                    P3Dv5Path = FSRegistry.P3Dv5Path;
                }
            }
        }

        /// <summary>
        /// Takes its value from UserCfgOpt.InstalledPackagesPath rather than FSRegistry, under the
        /// same keep-if-exists rule.
        /// </summary>
        private void AutoDetectMSFSPath()
        {
            // Auto-detect MSFS path
            if (!Directory.Exists(MSFSPath))
            {
                if (UserCfgOpt.InstalledPackagesPath != null)
                {
                    MSFSPath = UserCfgOpt.InstalledPackagesPath;
                }
            }
        }

        /// <summary>
        /// Keeps an existing folder; otherwise takes the registry value when there is one.
        /// </summary>
        private void AutoDetectFS2004Path()
        {
            // Auto detect FS2004 path if unset
            if (!Directory.Exists(FS2004Path))
            {
                if (FSRegistry.FS2004Path != null)
                {
                    FS2004Path = FSRegistry.FS2004Path;
                }
            }
        }

        /// <summary>
        /// Each detector writes a different setting, and nothing here is saved.
        /// </summary>
        public void AutoDetectSettings()
        {
            AutoDetectModelDefPath();
            AutoDetectFS2004Path();
            AutoDetectFSXPath();
            AutoDetectP3DPath();
            AutoDetectMSFSPath();
        }

        /// <summary>
        /// Each path property passes straight through to the matching FSUtilsSettings.Default
        /// value. Category groups the properties under "FS" in a PropertyGrid, and FolderNameEditor
        /// gives a folder browse dialog for editing.
        /// </summary>
        [Description("The folder where FS2004 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string FS2004Path
        {
            get { return FSUtilsSettings.Default.FS2004Path; }
            set { FSUtilsSettings.Default.FS2004Path = value; }
        }

        [Description("The folder where FSX is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string FSXPath
        {
            get { return FSUtilsSettings.Default.FSXPath; }
            set { FSUtilsSettings.Default.FSXPath = value; }
        }

        /// <summary>
        /// Browsable(false) hides this property from the PropertyGrid, yet it is still
        /// auto-detected, matched by DetectFSFolder and returned by GetFSFolder.
        /// </summary>
        [Description("The folder where FSX Steam Edition is installed")]
        [Category("FS")]
        [Browsable(false)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string FSXSEPath
        {
            get { return FSUtilsSettings.Default.FSXSEPath; }
            set { FSUtilsSettings.Default.FSXSEPath = value; }
        }

        [Description("The folder where P3D v2 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3Dv2Path
        {
            get { return FSUtilsSettings.Default.P3Dv2Path; }
            set { FSUtilsSettings.Default.P3Dv2Path = value; }
        }

        [Description("The folder where P3D v3 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3Dv3Path
        {
            get { return FSUtilsSettings.Default.P3Dv3Path; }
            set { FSUtilsSettings.Default.P3Dv3Path = value; }
        }

        [Description("The folder where P3D v4 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3Dv4Path
        {
            get { return FSUtilsSettings.Default.P3Dv4Path; }
            set { FSUtilsSettings.Default.P3Dv4Path = value; }
        }

        [Description("The folder where P3D v5 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3Dv5Path
        {
            get { return FSUtilsSettings.Default.P3Dv5Path; }
            set { FSUtilsSettings.Default.P3Dv5Path = value; }
        }

        /// <summary>
        /// Auto-detected and matched like the other folders, but AutoDetectModelDefPath does not
        /// consult the P3D v1 SDK.
        /// </summary>
        [Description("The folder where P3D v1 is installed")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3DPath
        {
            get { return FSUtilsSettings.Default.P3DPath; }
            set { FSUtilsSettings.Default.P3DPath = value; }
        }

        [Description("The folder where MSFS is installed (folder containing Official and Community folders).")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string MSFSPath
        {
            get { return FSUtilsSettings.Default.MSFSPath; }
            set { FSUtilsSettings.Default.MSFSPath = value; }
        }

        /// <summary>
        /// The version DetectFSFolder returns when a file lies under none of the configured
        /// folders.
        /// </summary>
        [Description("Define which version of FS is the prime target")]
        [Category("FS")]
        [Browsable(true)]
        public FSVersion PreferredFSVersion
        {
            get { return FSUtilsSettings.Default.PreferredFSVersion; }
            set { FSUtilsSettings.Default.PreferredFSVersion = value; }
        }

        /// <summary>
        /// Holds a file path rather than a folder, so it uses FileNameEditor, and auto-detection
        /// tests it with File.Exists instead of Directory.Exists.
        /// </summary>
        [Description("The path to the FSX ModelDef.xml file")]
        [Category("FS")]
        [Browsable(true)]
        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string ModelDefPath
        {
            get { return FSUtilsSettings.Default.ModelDefPath; }
            set { FSUtilsSettings.Default.ModelDefPath = value; }
        }
    }
}
