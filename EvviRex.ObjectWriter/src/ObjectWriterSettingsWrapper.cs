/*
 * Presents the program's shared writer settings as an object that a property grid can edit, and
 * fills in the paths of external compiler tools automatically. Each property reads and writes
 * straight through to ObjectWriterSettings.Default, so the class keeps no state of its own, and
 * its attributes only control how a grid shows the value. The detection helpers build candidate
 * tool paths from the SDK roots that FSRegistry reports, and from one 64-bit registry key. A path
 * that already names an existing file is left alone. Reset restores the defaults and then reruns
 * detection, and Save is the only call here that persists the shared values.
 */
using EvviRex.FSUtils;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace EvviRex.ObjectWriter
{
    /// <summary>
    /// Every getter and setter forwards to the one ObjectWriterSettings.Default instance, so any
    /// number of wrappers, and any code that uses Default directly, see and change the same values.
    /// Category groups a property in the grid, DisplayName replaces the shown label,
    /// Browsable(false) hides the property, and the FileNameEditor attribute gives a path a file
    /// picker.
    /// </summary>
    public class ObjectWriterSettingsWrapper
    {
        /// <summary>
        /// Restores every setting to its default and then reruns detection. The order matters.
        /// Detection only replaces a tool path that doesn't name an existing file, so running it
        /// after the reset refills any default path that points nowhere. Running it before the
        /// reset would have its results wiped.
        /// </summary>
        public void Reset()
        {
            ObjectWriterSettings.Default.Reset();
            AutoDetectSettings();
        }

        /// <summary>
        /// Static because all state lives in ObjectWriterSettings.Default rather than in a wrapper
        /// instance. No setter in this class calls Save, so edits made through the properties are
        /// persisted only when this is called.
        /// </summary>
        public static void Save()
        {
            ObjectWriterSettings.Default.Save();
        }

        /// <summary>
        /// Fills the four XtoMDL paths, each one separately, from the SDK roots that FSRegistry
        /// reports. A null root is treated as not installed and leaves its path unchanged. The two
        /// v4 paths share one install folder layout and are told apart by the file version of the
        /// executable found there.
        /// </summary>
        private void AutoDetectXtoMDLPath()
        {
            // For the FSX and P3Dv2 roots, the candidate is assigned without checking that the
            // file exists, so after detection the property can still name a missing file. Because
            // the guard tests File.Exists, the next detection run tries again.
            if (!System.IO.File.Exists(this.FSX_XtoMDLPath) && FSRegistry.FSXSDKPath != null)
            {
                this.FSX_XtoMDLPath = FSRegistry.FSXSDKPath + "\\environment kit\\modeling sdk\\3DSM7\\Plugins\\xtomdl.exe";
            }
            if (!System.IO.File.Exists(this.P3Dv2_XtoMDLPath) && FSRegistry.P3Dv2SDKPath != null)
            {
                this.P3Dv2_XtoMDLPath = FSRegistry.P3Dv2SDKPath + "\\modeling sdk\\3dsm2012\\plugins\\xtomdl.exe";
            }
            if (!System.IO.File.Exists(this.P3Dv4_XtoMDLPath) && FSRegistry.P3Dv4SDKPath != null)
            {
                // The file's existence is checked before its version is read, since
                // FileVersionInfo.GetVersionInfo throws FileNotFoundException for a missing file.
                string fileName = FSRegistry.P3Dv4SDKPath + "\\modeling\\3ds max\\3dsm2012\\plugins\\xtomdl.exe";
                if (System.IO.File.Exists(fileName))
                {
                    System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);
                    // Only versions 4.0 to 4.3 are accepted here. For example, file version 4.2 is
                    // stored in P3Dv4_XtoMDLPath, while 4.4 or 4.5 fails this test and is handled
                    // by the P3Dv44 block below. A 5.x file fails both tests, so neither v4 path
                    // takes it.
                    if (info.FileMajorPart == 4 && info.FileMinorPart < 4)
                    {
                        this.P3Dv4_XtoMDLPath = fileName;
                    }
                }
            }
            // The P3Dv44 path can come from two roots. The P3Dv5 SDK is preferred, and its
            // executable is taken without a version check. The P3Dv4 root is consulted only when
            // P3Dv5SDKPath is null. If P3Dv5SDKPath is set but the file isn't there, the v4 root
            // is never tried and the property keeps its previous value.
            if (!System.IO.File.Exists(this.P3Dv44_XtoMDLPath))
            {
                if (FSRegistry.P3Dv5SDKPath != null)
                {
                    // The relative path under the v5 root is the same as the one used for
                    // P3Dv4_XtoMDLPath above.
                    string fileName = FSRegistry.P3Dv5SDKPath + "\\modeling\\3ds max\\3dsm2012\\plugins\\xtomdl.exe";
                    if (System.IO.File.Exists(fileName))
                    {
                        this.P3Dv44_XtoMDLPath = fileName;
                        return;
                    }
                }
                else if (FSRegistry.P3Dv4SDKPath != null)
                {
                    string fileName = FSRegistry.P3Dv4SDKPath + "\\modeling\\3ds max\\3dsm2012\\plugins\\xtomdl.exe";
                    if (System.IO.File.Exists(fileName))
                    {
                        System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);
                        // This test is the complement of the one above: major version 4 with minor
                        // version 4 or higher, such as 4.4 or 4.5, lands here. As a result, one
                        // executable is written to at most one of the two v4 properties.
                        if (info.FileMajorPart == 4 && info.FileMinorPart >= 4)
                        {
                            this.P3Dv44_XtoMDLPath = fileName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as AutoDetectXtoMDLPath, but for the BGLComp compilers. The FSX
        /// and P3Dv2 paths are built from their roots without an existence check. The P3Dv4 path
        /// takes a file under world\scenery only if its version is 4.0 to 4.3. The P3Dv44 path
        /// prefers the P3Dv5 root, and falls back to a 4.4-or-later file under the P3Dv4 root only
        /// when P3Dv5SDKPath is null. FS2004_BGLCompPath is not detected at all, so it stays as the
        /// user set it or as its default.
        /// </summary>
        private void AutoDetectBGLCompPath()
        {
            if (!System.IO.File.Exists(FSX_BGLCompPath) && FSRegistry.FSXSDKPath != null)
            {
                this.FSX_BGLCompPath = FSRegistry.FSXSDKPath + "\\environment kit\\bgl compiler sdk\\bglcomp.exe";
            }
            if (!System.IO.File.Exists(this.P3Dv2_BGLCompPath) && FSRegistry.P3Dv2SDKPath != null)
            {
                this.P3Dv2_BGLCompPath = FSRegistry.P3Dv2SDKPath + "\\environment sdk\\bgl compiler sdk\\bglcomp.exe";
            }
            if (!System.IO.File.Exists(this.P3Dv4_BGLCompPath) && FSRegistry.P3Dv4SDKPath != null)
            {
                // The v4 and v5 roots both keep bglcomp.exe under world\scenery, so the same
                // relative path is reused in the P3Dv44 block below.
                string fileName = FSRegistry.P3Dv4SDKPath + "\\world\\scenery\\bglcomp.exe";
                if (System.IO.File.Exists(fileName))
                {
                    System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);
                    // This uses the same version split as the XtoMDL detection. For example, a
                    // bglcomp.exe of version 4.3 is stored here, while 4.4 goes only to
                    // P3Dv44_BGLCompPath.
                    if (info.FileMajorPart == 4 && info.FileMinorPart < 4)
                    {
                        this.P3Dv4_BGLCompPath = fileName;
                    }
                }
            }
            if (!System.IO.File.Exists(this.P3Dv44_BGLCompPath))
            {
                // As with XtoMDL, a set P3Dv5SDKPath without the file leaves P3Dv44_BGLCompPath
                // unchanged, and the v4 root is not tried.
                if (FSRegistry.P3Dv5SDKPath != null)
                {
                    string fileName = FSRegistry.P3Dv5SDKPath + "\\world\\scenery\\bglcomp.exe";
                    if (System.IO.File.Exists(fileName))
                    {
                        this.P3Dv44_BGLCompPath = fileName;
                        return;
                    }
                }
                else if (FSRegistry.P3Dv4SDKPath != null)
                {
                    string fileName = FSRegistry.P3Dv4SDKPath + "\\world\\scenery\\bglcomp.exe";
                    if (System.IO.File.Exists(fileName))
                    {
                        System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);
                        if (info.FileMajorPart == 4 && info.FileMinorPart >= 4)
                        {
                            this.P3Dv44_BGLCompPath = fileName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks one SDK root for shp2vec and one for resample, trying FSXSDKPath, then
        /// P3Dv2SDKPath, P3Dv4SDKPath and P3Dv5SDKPath. It takes the first non-null root without
        /// checking that the built file exists. For example, with only the v4 and v5 roots known,
        /// both tools resolve to the v4 root's world\terrain folder. A tool is skipped when its
        /// current path already names an existing file.
        /// </summary>
        private void AutoDetectTerrainToolPaths()
        {
            // The FSX and P3Dv2 layouts place shp2vec in different subfolders, while the v4 and v5
            // layouts share world\terrain.
            if (!System.IO.File.Exists(this.shp2vecPath))
            {
                if (FSRegistry.FSXSDKPath != null)
                {
                    this.shp2vecPath = FSRegistry.FSXSDKPath + "\\environment kit\\terrain sdk\\shp2vec.exe";
                }
                else if (FSRegistry.P3Dv2SDKPath != null)
                {
                    this.shp2vecPath = FSRegistry.P3Dv2SDKPath + "\\environment sdk\\shp2vec.exe";
                }
                else if (FSRegistry.P3Dv4SDKPath != null)
                {
                    this.shp2vecPath = FSRegistry.P3Dv4SDKPath + "\\world\\terrain\\shp2vec.exe";
                }
                else if (FSRegistry.P3Dv5SDKPath != null)
                {
                    this.shp2vecPath = FSRegistry.P3Dv5SDKPath + "\\world\\terrain\\shp2vec.exe";
                }
            }
            // The resample chain uses early returns instead of else-if. Because this is the
            // method's last step, the result is the same first-non-null choice made for shp2vec.
            if (!System.IO.File.Exists(this.resamplePath))
            {
                if (FSRegistry.FSXSDKPath != null)
                {
                    this.resamplePath = FSRegistry.FSXSDKPath + "\\environment kit\\terrain sdk\\resample.exe";
                    return;
                }
                if (FSRegistry.P3Dv2SDKPath != null)
                {
                    this.resamplePath = FSRegistry.P3Dv2SDKPath + "\\environment sdk\\resample.exe";
                    return;
                }
                if (FSRegistry.P3Dv4SDKPath != null)
                {
                    this.resamplePath = FSRegistry.P3Dv4SDKPath + "\\world\\terrain\\resample.exe";
                    return;
                }
                if (FSRegistry.P3Dv5SDKPath != null)
                {
                    this.resamplePath = FSRegistry.P3Dv5SDKPath + "\\world\\terrain\\resample.exe";
                }
            }
        }

        /// <summary>
        /// Reads the converter's install folder from the registry and appends the executable name.
        /// Nothing changes when the current path already exists, when the key is missing, or when
        /// the key has no Path value.
        /// </summary>
        private void AutoDetectAF2ToolPaths()
        {
            if (!System.IO.File.Exists(AeroFlyContentConverterPath))
            {
                // Registry64 is requested explicitly, so a 32-bit process still reads the 64-bit
                // view of HKEY_LOCAL_MACHINE and is not redirected to the 32-bit view.
                Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                Microsoft.Win32.RegistryKey rk = localMachine.OpenSubKey("Software\\IPACS\\Aerofly FS 2 Content Converter\\Settings");
                // OpenSubKey returns null when the key is absent, so this check keeps the method
                // quiet on machines where the converter isn't installed.
                if (rk != null)
                {
                    if (rk.GetValue("Path") != null)
                    {
                        // Path.Combine adds a separator only when the stored folder doesn't
                        // already end with one, so a stored value with or without a trailing
                        // backslash yields the same file path.
                        AeroFlyContentConverterPath = System.IO.Path.Combine((string)(rk.GetValue("Path")), "aerofly_fs_2_content_converter.exe");
                    }
                }
            }
        }


        /// <summary>
        /// Runs the four detectors in turn. Each one writes a different set of properties, so their
        /// order doesn't change the result. Every call reads FSRegistry and the file system afresh,
        /// so calling it again picks up tools installed since the last run. It is public so callers
        /// can run detection without resetting; Reset also calls it after restoring defaults.
        /// </summary>
        public void AutoDetectSettings()
        {
            AutoDetectXtoMDLPath();

            AutoDetectBGLCompPath();

            AutoDetectTerrainToolPaths();
            
            AutoDetectAF2ToolPaths();
        }

        #region AC3D
        /// <summary>
        /// DisplayName shows this in the grid as "AC3D axes" rather than the property name. The
        /// grid offers whatever values the AC3DWriter.AC3DAxes type allows.
        /// </summary>
        [DescriptionAttribute("The axes definition to use when exporting the AC3D file.")]
        [CategoryAttribute("AC3DWriter")]
        [BrowsableAttribute(true), DisplayNameAttribute("AC3D axes")]
        public AC3DWriter.AC3DAxes AC3DAxes
        {
            get { return ObjectWriterSettings.Default.AC3DAxes; }
            set { ObjectWriterSettings.Default.AC3DAxes = value; }
        }
        #endregion

        #region MDL
        /// <summary>
        /// This is a plain pass-through flag; nothing in this class reads it or ties it to
        /// KeepXFile.
        /// </summary>
        [DescriptionAttribute("Keep the ASM files after creating the MDL")]
        [CategoryAttribute("MDLWriter")]
        [BrowsableAttribute(true)]
        public bool KeepASMFile
        {
            get { return ObjectWriterSettings.Default.KeepASMFile; }
            set { ObjectWriterSettings.Default.KeepASMFile = value; }
        }

        [DescriptionAttribute("Keep the X file after creating the MDL")]
        [CategoryAttribute("MDLWriter")]
        [BrowsableAttribute(true)]
        public bool KeepXFile
        {
            get { return ObjectWriterSettings.Default.KeepXFile; }
            set { ObjectWriterSettings.Default.KeepXFile = value; }
        }

        /// <summary>
        /// Although it sits in the MDL region, this property is grouped under FLTWriter in the
        /// grid. Regions have no effect on grouping; only CategoryAttribute does.
        /// </summary>
        [DescriptionAttribute("Range multiplier used for maximum LOD range")]
        [CategoryAttribute("FLTWriter")]
        [BrowsableAttribute(true)]
        public double LODMultiplier
        {
            // The setter stores any double unchanged; no range or sign is enforced here.
            get { return ObjectWriterSettings.Default.LODMultiplier; }
            set { ObjectWriterSettings.Default.LODMultiplier = value; }
        }

        /// <summary>
        /// This has a file picker like the compiler paths, but no detection step fills it, so Reset
        /// leaves it at its stored default.
        /// </summary>
        [DescriptionAttribute("The path to the MakeMDL compiler")]
        [CategoryAttribute("MDLWriter")]
        [BrowsableAttribute(true)]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string MakeMDLPath
        {
            get { return ObjectWriterSettings.Default.MakeMDLPath; }
            set { ObjectWriterSettings.Default.MakeMDLPath = value; }
        }
        #endregion

        #region X
        [DescriptionAttribute("The offset to apply for FSX polygons with a ZBias value")]
        [CategoryAttribute("XWriter")]
        [BrowsableAttribute(true)]
        public double ZBiasOffset
        {
            // Like every numeric setting here, the value is passed through unchecked, so a
            // negative or zero offset is stored as given.
            get { return ObjectWriterSettings.Default.ZBiasOffset; }
            set { ObjectWriterSettings.Default.ZBiasOffset = value; }
        }

        /// <summary>
        /// This is grouped under General in the grid even though it sits in the X region.
        /// </summary>
        [DescriptionAttribute("Only write the texture name, when set to false the path is also written")]
        [CategoryAttribute("General")]
        [BrowsableAttribute(true)]
        public bool OnlyWriteTextureName
        {
            get { return ObjectWriterSettings.Default.OnlyWriteTextureName; }
            set { ObjectWriterSettings.Default.OnlyWriteTextureName = value; }
        }
        /// <summary>
        /// This attribute is written with its full namespace, but it is the same
        /// DescriptionAttribute used on the other properties.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Write ATTR files for the textures")]
        [CategoryAttribute("FLTWriter")]
        [BrowsableAttribute(true)]
        public bool WriteATTR
        {
            get { return ObjectWriterSettings.Default.WriteATTR; }
            set { ObjectWriterSettings.Default.WriteATTR = value; }
        }
        [System.ComponentModel.DescriptionAttribute("Ignore specular color of model and use black specular color by default")]
        [CategoryAttribute("FLTWriter")]
        [BrowsableAttribute(true)]
        public bool IgnoreSpecularColor
        {
            get { return ObjectWriterSettings.Default.IgnoreSpecularColor; }
            set { ObjectWriterSettings.Default.IgnoreSpecularColor = value; }
        }
        #endregion

        #region tools
        /// <summary>
        /// AutoDetectAF2ToolPaths fills this only while the stored value doesn't name an existing
        /// file, so a path picked by hand that exists is kept by detection.
        /// </summary>
        [DescriptionAttribute("The path to the AeroFly FS2 Content Converter tool")]
        [CategoryAttribute("AeroFly")]
        [BrowsableAttribute(true)]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string AeroFlyContentConverterPath
        {
            get { return ObjectWriterSettings.Default.AeroFlyContentConverterPath; }
            set { ObjectWriterSettings.Default.AeroFlyContentConverterPath = value; }
        }
        #endregion

        #region MDL
        /// <summary>
        /// AutoDetectXtoMDLPath fills this when the stored path doesn't exist. An existing path
        /// chosen here survives every AutoDetectSettings run, but Reset first replaces it with the
        /// default.
        /// </summary>
        [DescriptionAttribute("The path to the FSX XtoMDL compiler")]
        [CategoryAttribute("MDLWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("FSX XtoMDL path")]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string FSX_XtoMDLPath
        {
            get { return ObjectWriterSettings.Default.FSX_XtoMDLPath; }
            set { ObjectWriterSettings.Default.FSX_XtoMDLPath = value; }
        }

        [DescriptionAttribute("The path to the P3D v2 XtoMDL compiler")]
        [CategoryAttribute("MDLWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("P3D v2 XtoMDL path")]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string P3Dv2_XtoMDLPath
        {
            get { return ObjectWriterSettings.Default.P3Dv2_XtoMDLPath; }
            set { ObjectWriterSettings.Default.P3Dv2_XtoMDLPath = value; }
        }

        /// <summary>
        /// Detection writes here only an executable whose file version is 4.0 to 4.3.
        /// </summary>
        [DescriptionAttribute("The path to the P3D v4 XtoMDL compiler")]
        [CategoryAttribute("MDLWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("P3D v4 XtoMDL path")]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string P3Dv4_XtoMDLPath
        {
            get { return ObjectWriterSettings.Default.P3Dv4_XtoMDLPath; }
            set { ObjectWriterSettings.Default.P3Dv4_XtoMDLPath = value; }
        }

        /// <summary>
        /// This holds the 4.4-or-later executable. The version split in detection means the same
        /// file is never written both here and to P3Dv4_XtoMDLPath.
        /// </summary>
        [DescriptionAttribute("The path to the P3D v4.4 XtoMDL compiler")]
        [CategoryAttribute("MDLWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("P3D v4.4 XtoMDL path")]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string P3Dv44_XtoMDLPath
        {
            get { return ObjectWriterSettings.Default.P3Dv44_XtoMDLPath; }
            set { ObjectWriterSettings.Default.P3Dv44_XtoMDLPath = value; }
        }

        /// <summary>
        /// This is a plain flag with no detection or validation behind it.
        /// </summary>
        [DescriptionAttribute("Set the no crash option when compiling with XtoMDL")]
        [CategoryAttribute("MDLWriter")]
        [BrowsableAttribute(true)]
        public bool NoCrash
        {
            get { return ObjectWriterSettings.Default.NoCrash; }
            set { ObjectWriterSettings.Default.NoCrash = value; }
        }

        [DescriptionAttribute("Determines if a sample placement XML file is generated while compiling the object")]
        [CategoryAttribute("MDLWriter")]
        [BrowsableAttribute(true)]
        public bool SampleXML
        {
            get { return ObjectWriterSettings.Default.SampleXML; }
            set { ObjectWriterSettings.Default.SampleXML = value; }
        }

        [DescriptionAttribute("Preserve the GUID of the MDL when exporting. When this option is enabled the GUID will be read from the MDL file if it already exists, instead of using the GUID specified for the object.")]
        [CategoryAttribute("MDLWriter")]
        [BrowsableAttribute(true)]
        public bool PreserveGUIDOnExport
        {
            get { return ObjectWriterSettings.Default.PreserveGUIDOnExport; }
            set { ObjectWriterSettings.Default.PreserveGUIDOnExport = value; }
        }

        /// <summary>
        /// This flag and CrashboxGranularity are stored separately, and setting one never changes
        /// the other.
        /// </summary>
        [DescriptionAttribute("Set the crashbox granularity in XtoMDL. When false the default value will be used by XtoMDL.")]
        [CategoryAttribute("MDLWriter")]
        [BrowsableAttribute(true)]
        public bool SetCrashboxGranularity
        {
            get { return ObjectWriterSettings.Default.SetCrashboxGranularity; }
            set { ObjectWriterSettings.Default.SetCrashboxGranularity = value; }
        }

        [DescriptionAttribute("The crashbox granularity that XtoMDL uses, when SetCrashboxGranularity is true.")]
        [CategoryAttribute("MDLWriter")]
        [BrowsableAttribute(true)]
        public double CrashboxGranularity
        {
            // The value is stored whatever SetCrashboxGranularity holds; this class never checks
            // the two together.
            get { return ObjectWriterSettings.Default.CrashboxGranularity; }
            set { ObjectWriterSettings.Default.CrashboxGranularity = value; }
        }
        #endregion

        #region General
        /// <summary>
        /// This is a pass-through boolean grouped under General.
        /// </summary>
        [DescriptionAttribute("Export only the highest LOD of the object when set to true (not all exporters support this topin yet)")]
        [CategoryAttribute("General")]
        [BrowsableAttribute(true)]
        public bool ExportHighestLOD
        {
            get { return ObjectWriterSettings.Default.ExportHighestLOD; }
            set { ObjectWriterSettings.Default.ExportHighestLOD = value; }
        }

        /// <summary>
        /// This is grouped under FSCWriter although it sits in the General region.
        /// </summary>
        [DescriptionAttribute("When set to true smooth shaded polygons are exported as a separate part with smoothing applied.")]
        [CategoryAttribute("FSCWriter")]
        [BrowsableAttribute(true)]
        public bool SetSmoothing
        {
            get { return ObjectWriterSettings.Default.SetSmoothing; }
            set { ObjectWriterSettings.Default.SetSmoothing = value; }
        }

        /// <summary>
        /// DisplayName shows this as "Debug mode" in the grid.
        /// </summary>
        [DescriptionAttribute("Enable debug mode, this will print additional debug information to the event log.")]
        [DisplayName("Debug mode")]
        [CategoryAttribute("General")]
        [BrowsableAttribute(true)]
        public bool DebugMode
        {
            get { return ObjectWriterSettings.Default.DebugMode; }
            set { ObjectWriterSettings.Default.DebugMode = value; }
        }

        /// <summary>
        /// The string is stored exactly as entered; no trimming or validation happens here.
        /// </summary>
        [DescriptionAttribute("Some formats allow storing the author name in them, if you specify your name here it will be embedded in the content.")]
        [DisplayName("Author name")]
        [CategoryAttribute("General")]
        [BrowsableAttribute(true)]
        public string AuthorName
        {
            get { return ObjectWriterSettings.Default.AuthorName; }
            set { ObjectWriterSettings.Default.AuthorName = value; }
        }
        #endregion

        #region BGL
        /// <summary>
        /// This is shown under BGLWriter with the label "Create TXT list".
        /// </summary>
        [DescriptionAttribute("Automatically create a TXT file with the listing of hte objects on export of the BGL")]
        [CategoryAttribute("BGLWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("Create TXT list")]
        public bool CreateTXTList
        {
            get { return ObjectWriterSettings.Default.CreateTXTList; }
            set { ObjectWriterSettings.Default.CreateTXTList = value; }
        }
        #endregion

        #region BGLComp
        /// <summary>
        /// AutoDetectBGLCompPath builds this from FSXSDKPath when the stored path doesn't exist,
        /// without confirming that the built file is present.
        /// </summary>
        [DescriptionAttribute("The path to the FSX BGLComp compiler")]
        [CategoryAttribute("BGLWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("FSX BGLComp path")]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string FSX_BGLCompPath
        {
            get { return ObjectWriterSettings.Default.FSX_BGLCompPath; }
            set { ObjectWriterSettings.Default.FSX_BGLCompPath = value; }
        }

        /// <summary>
        /// This is filled from P3Dv2SDKPath the same way as the FSX path, again without an
        /// existence check on the built file.
        /// </summary>
        [DescriptionAttribute("The path to the P3D v2 BGLComp compiler")]
        [CategoryAttribute("BGLWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("P3D v2 BGLComp path")]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string P3Dv2_BGLCompPath
        {
            get { return ObjectWriterSettings.Default.P3Dv2_BGLCompPath; }
            set { ObjectWriterSettings.Default.P3Dv2_BGLCompPath = value; }
        }

        /// <summary>
        /// Detection writes here only a world\scenery bglcomp.exe whose version is 4.0 to 4.3.
        /// </summary>
        [DescriptionAttribute("The path to the P3D v4 BGLComp compiler")]
        [CategoryAttribute("BGLWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("P3D v4 BGLComp path")]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string P3Dv4_BGLCompPath
        {
            get { return ObjectWriterSettings.Default.P3Dv4_BGLCompPath; }
            set { ObjectWriterSettings.Default.P3Dv4_BGLCompPath = value; }
        }

        /// <summary>
        /// Detection fills this from the P3Dv5 root first, or from a 4.4-or-later executable under
        /// the P3Dv4 root when no v5 root is known.
        /// </summary>
        [DescriptionAttribute("The path to the P3D v4.4 BGLComp compiler")]
        [CategoryAttribute("BGLWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("P3D v4.4 BGLComp path")]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string P3Dv44_BGLCompPath
        {
            get { return ObjectWriterSettings.Default.P3Dv44_BGLCompPath; }
            set { ObjectWriterSettings.Default.P3Dv44_BGLCompPath = value; }
        }

        /// <summary>
        /// No detector touches this path, so it changes only through the grid, through code, or
        /// through Reset.
        /// </summary>
        [DescriptionAttribute("The path to the FS2004 BGLComp compiler")]
        [CategoryAttribute("BGLWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("FS2004 BGLComp path")]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string FS2004_BGLCompPath
        {
            get { return ObjectWriterSettings.Default.FS2004_BGLCompPath; }
            set { ObjectWriterSettings.Default.FS2004_BGLCompPath = value; }
        }

        /// <summary>
        /// Its category is XtoMDL, so the grid shows it in a group of its own, apart from MDLWriter
        /// and BGLWriter, even though it sits in the BGLComp region.
        /// </summary>
        [DescriptionAttribute("Determines if an XML file defining the object is saved while compiling the object")]
        [CategoryAttribute("XtoMDL")]
        [BrowsableAttribute(true)]
        public bool Keep
        {
            get { return ObjectWriterSettings.Default.Keep; }
            set { ObjectWriterSettings.Default.Keep = value; }
        }

        /// <summary>
        /// This is a plain flag. KeepMDL and KeepXML are separate settings, and neither affects the
        /// other.
        /// </summary>
        [DescriptionAttribute("Determines if the MDL file should be kept after exportig to BGL")]
        [CategoryAttribute("BGLWriter")]
        [BrowsableAttribute(true)]
        public bool KeepMDL
        {
            get { return ObjectWriterSettings.Default.KeepMDL; }
            set { ObjectWriterSettings.Default.KeepMDL = value; }
        }

        [DescriptionAttribute("Determines if the XML file should be kept after exportig to BGL")]
        [CategoryAttribute("BGLWriter")]
        [BrowsableAttribute(true)]
        public bool KeepXML
        {
            get { return ObjectWriterSettings.Default.KeepXML; }
            set { ObjectWriterSettings.Default.KeepXML = value; }
        }

        /// <summary>
        /// This is a pass-through flag grouped with the other BGLWriter keep options.
        /// </summary>
        [DescriptionAttribute("Keep the SCASM source file after compiling BGL")]
        [CategoryAttribute("BGLWriter")]
        [BrowsableAttribute(true)]
        public bool KeepSCA
        {
            get { return ObjectWriterSettings.Default.KeepSCA; }
            set { ObjectWriterSettings.Default.KeepSCA = value; }
        }
        #endregion

        #region BGLXFlatWriter and FLTWriter

        /// <summary>
        /// AutoDetectTerrainToolPaths fills this from the first SDK root found, in the order FSX,
        /// P3Dv2, P3Dv4, P3Dv5.
        /// </summary>
        [DescriptionAttribute("The path to the shp2vec compiler")]
        [CategoryAttribute("BGLXFlatWriter")]
        [BrowsableAttribute(true)]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string shp2vecPath
        {
            get { return ObjectWriterSettings.Default.shp2vecPath; }
            set { ObjectWriterSettings.Default.shp2vecPath = value; }
        }

        /// <summary>
        /// Browsable(false) hides this from the grid, so it is set only by detection, by code or by
        /// Reset. The file picker attribute has no visible effect while the property is hidden.
        /// </summary>
        [DescriptionAttribute("The path to the resample compiler")]
        [BrowsableAttribute(false)]
        [EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string resamplePath
        {
            get { return ObjectWriterSettings.Default.resamplePath; }
            set { ObjectWriterSettings.Default.resamplePath = value; }
        }
        #endregion

        #region X

        /// <summary>
        /// This flag and DrawcallBatchingWorkingLOD are stored independently; nothing here changes
        /// one when the other is set.
        /// </summary>
        [DescriptionAttribute("Determine if drawcall batching should be enabled or not.")]
        [CategoryAttribute("XWriter")]
        [BrowsableAttribute(true)]
        public bool DrawcallBatching
        {
            get { return ObjectWriterSettings.Default.DrawcallBatching; }
            set { ObjectWriterSettings.Default.DrawcallBatching = value; }
        }

        /// <summary>
        /// This is stored even while DrawcallBatching is false; this class doesn't link the two
        /// flags.
        /// </summary>
        [DescriptionAttribute("When drawcall batching is enabled, this setting determines if LODs are working or not. When LODs are working the batching is broken.")]
        [CategoryAttribute("XWriter")]
        [BrowsableAttribute(true)]
        public bool DrawcallBatchingWorkingLOD
        {
            get { return ObjectWriterSettings.Default.DrawcallBatchingWorkingLOD; }
            set { ObjectWriterSettings.Default.DrawcallBatchingWorkingLOD = value; }
        }

        /// <summary>
        /// This is grouped under FLTWriter even though it sits in the X region.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Use a white color as diffuse and ambient for textures polygons")]
        [CategoryAttribute("FLTWriter")]
        [BrowsableAttribute(true)]
        public bool TexturedPolygonsWhite
        {
            get { return ObjectWriterSettings.Default.TexturedPolygonsWhite; }
            set { ObjectWriterSettings.Default.TexturedPolygonsWhite = value; }
        }

        /// <summary>
        /// DisplayName shows this in the grid as "Use season material script".
        /// </summary>
        [DescriptionAttribute("When set to true a material script is used when exporting seasonal textures to Prepar3D v4 and above. When false visibility conditions are used.")]
        [CategoryAttribute("XWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("Use season material script")]        
        public bool UseSeasonMaterialScript
        {
            get { return ObjectWriterSettings.Default.UseSeasonMaterialScript; }
            set { ObjectWriterSettings.Default.UseSeasonMaterialScript = value; }
        }
        #endregion

        #region glTF
        /// <summary>
        /// This is shown under glTFWriter with the label "Write model XML".
        /// </summary>
        [DescriptionAttribute("Determines if the MSFS model XML file is written together with the glTF file.")]
        [CategoryAttribute("glTFWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("Write model XML")]
        public bool WriteModelXML
        {
            get { return ObjectWriterSettings.Default.WriteModelXML; }
            set { ObjectWriterSettings.Default.WriteModelXML = value; }
        }

        /// <summary>
        /// This is grouped under General rather than glTFWriter. Any double, including zero or a
        /// negative value, is stored without a check.
        /// </summary>
        [DescriptionAttribute("The scaling to apply to the animation time when writing animations.")]
        [CategoryAttribute("General")]
        [BrowsableAttribute(true)]
        [DisplayName("Animation scaling")]
        public double AnimationScaling
        {
            get { return ObjectWriterSettings.Default.AnimationScaling; }
            set { ObjectWriterSettings.Default.AnimationScaling = value; }
        }

        /// <summary>
        /// This is a plain flag; the colour change it describes is not made in this class.
        /// </summary>
        [DescriptionAttribute("When set to true the emissive color will be set to white automatically when exporting a material that has an emissive texture defined.")]
        [CategoryAttribute("glTFWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("Emissive texture white color")]
        public bool EmissiveTextureWhiteColor
        {
            get { return ObjectWriterSettings.Default.EmissiveTextureWhiteColor; }
            set { ObjectWriterSettings.Default.EmissiveTextureWhiteColor = value; }
        }

        /// <summary>
        /// This is stored as a boolean only; no rotation is carried out here.
        /// </summary>
        [DescriptionAttribute("Automatically rotate the object 180 degrees around the Z axis before export.")]
        [CategoryAttribute("glTFWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("Rotate 180 degrees")]
        public bool Rotate180Degrees
        {
            get { return ObjectWriterSettings.Default.Rotate180Degrees; }
            set { ObjectWriterSettings.Default.Rotate180Degrees = value; }
        }

        /// <summary>
        /// This is a pass-through flag with the label "Use MSFS extensions", grouped under
        /// glTFWriter.
        /// </summary>
        [DescriptionAttribute("Determines if the glTF file is written using the MSFS extensions or not. To store all MSFS (material) settings you need to use the extensions. But for applications that can't handle them you can disable them.")]
        [CategoryAttribute("glTFWriter")]
        [BrowsableAttribute(true)]
        [DisplayName("Use MSFS extensions")]
        public bool UseMSFSExtensions
        {
            get { return ObjectWriterSettings.Default.UseMSFSExtensions; }
            set { ObjectWriterSettings.Default.UseMSFSExtensions = value; }

        }
        #endregion
    }
}
