using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms.Design;
using EvviRex.Interfaces.Interfaces;
using Microsoft.Win32;

namespace EvviRex.Utils.FS
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
	internal sealed class FSUtilsSettings : SavedSettingsBase
	{
		private static FSUtilsSettings defaultInstance = (FSUtilsSettings)Synchronized(new FSUtilsSettings());

		public static FSUtilsSettings Default => defaultInstance;

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("c:\\program files\\microsoft games\\flight simulator 9")]
		public string FS2004Path
		{
			get { return (string)this["FS2004Path"]; }
			set { this["FS2004Path"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("c:\\program files\\microsoft games\\flight simulator x")]
		public string FSXPath
		{
			get { return (string)this["FSXPath"]; }
			set { this["FSXPath"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string FSXSEPath
		{
			get { return (string)this["FSXSEPath"]; }
			set { this["FSXSEPath"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("c:\\program files\\microsoft games\\microsoft flight simulator x sdk\\sdk\\environment kit\\modeling sdk\\bin\\modeldef.xml")]
		public string ModelDefPath
		{
			get { return (string)this["ModelDefPath"]; }
			set { this["ModelDefPath"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string P3DPath
		{
			get { return (string)this["P3DPath"]; }
			set { this["P3DPath"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string P3Dv2Path
		{
			get { return (string)this["P3Dv2Path"]; }
			set { this["P3Dv2Path"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string P3Dv3Path
		{
			get { return (string)this["P3Dv3Path"]; }
			set { this["P3Dv3Path"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string P3Dv4Path
		{
			get { return (string)this["P3Dv4Path"]; }
			set { this["P3Dv4Path"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("FSX")]
		public FsVersion PreferredFSVersion
		{
			get { return (FsVersion)this["PreferredFSVersion"]; }
			set { this["PreferredFSVersion"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string P3Dv5Path
		{
			get { return (string)this["P3Dv5Path"]; }
			set { this["P3Dv5Path"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string MSFS2020Path
		{
			get { return (string)this["MSFS2020Path"]; }
			set { this["MSFS2020Path"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string P3Dv6Path
		{
			get { return (string)this["P3Dv6Path"]; }
			set { this["P3Dv6Path"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string MakeMdlPartsPath
		{
			get { return (string)this["MakeMdlPartsPath"]; }
			set { this["MakeMdlPartsPath"] = value; }
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string MSFS2024Path
		{
			get { return (string)this["MSFS2024Path"]; }
			set { this["MSFS2024Path"] = value; }
		}
	}

	public class FsUtilsSettingsWrapper : ISettingsWrapper
	{
		public static void Reset()
		{
			FSUtilsSettings.Default.Reset();
			AutoDetectSettings();
		}

		public static void Save()
		{
			FSUtilsSettings.Default.Save();
		}

		private static bool FolderMatch(string filePath, string fsPath)
		{
			return (!string.IsNullOrEmpty(fsPath) && !string.IsNullOrEmpty(filePath) && filePath.StartsWith(fsPath, StringComparison.InvariantCultureIgnoreCase));
		}

		// Try to detect the version by looking at the directory path of the source file.
		public static FsVersion DetectFsFolder(string filename)
		{
			if (FolderMatch(filename, Fs2004Path)) return FsVersion.FS2004;
			if (FolderMatch(filename, FsxPath)) return FsVersion.FSX;
			if (FolderMatch(filename, FsxSePath)) return FsVersion.FSX_SteamEdition;
			if (FolderMatch(filename, P3DPath)) return FsVersion.Prepar3D;
			if (FolderMatch(filename, P3Dv2Path)) return FsVersion.Prepar3Dv2;
			if (FolderMatch(filename, P3Dv3Path)) return FsVersion.Prepar3Dv3;
			if (FolderMatch(filename, P3Dv4Path)) return FsVersion.Prepar3Dv4;
			if (FolderMatch(filename, P3Dv5Path)) return FsVersion.Prepar3Dv5;
			if (FolderMatch(filename, P3Dv6Path)) return FsVersion.Prepar3Dv6;
			if (FolderMatch(filename, Msfs2020Path)) return FsVersion.MSFS2020;
			if (FolderMatch(filename, Msfs2024Path)) return FsVersion.MSFS2024;
			
			return FSUtilsSettings.Default.PreferredFSVersion;
		}

		public static string GetFsFolder()
		{
			return GetFsFolder(PreferredFsVersion);
		}

		public static string GetFsFolder(FsVersion version)
		{
			return version switch
			{
				FsVersion.FS2004 => Fs2004Path,
				FsVersion.FSX => FsxPath,
				FsVersion.FSX_SteamEdition => FsxSePath,
				FsVersion.Prepar3D => P3DPath,
				FsVersion.Prepar3Dv2 => P3Dv2Path,
				FsVersion.Prepar3Dv3 => P3Dv3Path,
				FsVersion.Prepar3Dv4 => P3Dv4Path,
				FsVersion.Prepar3Dv5 => P3Dv5Path,
				FsVersion.Prepar3Dv6 => P3Dv6Path,
				FsVersion.MSFS2020 => Msfs2020Path,
				FsVersion.MSFS2024 => Msfs2024Path,
				_ => string.Empty
			};
		}

		private static void AutoDetectModelDefPath()
		{
			if (!File.Exists(ModelDefPath))
			{
				if (FsRegistry.FSXSDKPath != null)
				{
					ModelDefPath = FsRegistry.FSXSDKPath + @"\environment kit\modeling sdk\bin\modeldef.xml";
				}
				else if (FsRegistry.P3Dv2SDKPath != null)
				{
					ModelDefPath = FsRegistry.P3Dv2SDKPath + @"\modeling sdk\bin\modeldef.xml";
				}
				else if (FsRegistry.P3Dv4SDKPath != null)
				{
					ModelDefPath = FsRegistry.P3Dv4SDKPath + @"\modeling\3ds max\bin\modeldef.xml";
				}
				else if (FsRegistry.P3Dv5SDKPath != null)
				{
					ModelDefPath = FsRegistry.P3Dv5SDKPath + @"\modeling\3ds max\bin\modeldef.xml";
				}
				else if (FsRegistry.P3Dv6SDKPath != null)
				{
					ModelDefPath = FsRegistry.P3Dv6SDKPath + @"\modeling\3ds max\bin\modeldef.xml";
				}
			}
		}

		private static void AutoDetectFsxPath()
		{
			if (!Directory.Exists(FsxPath) &&
				FsRegistry.FSXPath != null)
			{
				FsxPath = FsRegistry.FSXPath;
			}

			if (!Directory.Exists(FsxSePath) &&
				FsRegistry.FSXSEPath != null)
			{
				FsxSePath = FsRegistry.FSXSEPath;
			}
		}

		private static void AutoDetectP3DPath()
		{
			if (!Directory.Exists(P3DPath) &&
				FsRegistry.P3DPath != null)
			{
				P3DPath = FsRegistry.P3DPath;
			}

			if (!Directory.Exists(P3Dv2Path) &&
				FsRegistry.P3Dv2Path != null)
			{
				P3Dv2Path = FsRegistry.P3Dv2Path;
			}

			if (!Directory.Exists(P3Dv3Path) &&
				FsRegistry.P3Dv3Path != null)
			{
				P3Dv3Path = FsRegistry.P3Dv3Path;
			}

			if (!Directory.Exists(P3Dv4Path) &&
				FsRegistry.P3Dv4Path != null)
			{
				P3Dv4Path = FsRegistry.P3Dv4Path;
			}

			if (!Directory.Exists(P3Dv5Path) &&
				FsRegistry.P3Dv5Path != null)
			{
				P3Dv5Path = FsRegistry.P3Dv5Path;
			}

			if (!Directory.Exists(P3Dv6Path) &&
				FsRegistry.P3Dv6Path != null)
			{
				P3Dv6Path = FsRegistry.P3Dv6Path;
			}
		}

		private static void AutoDetectMsfs2020Path()
		{
			if (!Directory.Exists(Msfs2020Path) &&
				UserCfgOpt.Msfs2020InstalledPackagesPath != null)
			{
				Msfs2020Path = UserCfgOpt.Msfs2020InstalledPackagesPath;
			}
		}

		private static void AutoDetectMsfs2024Path()
		{
			if (!Directory.Exists(Msfs2024Path) && 
				UserCfgOpt.Msfs2024InstalledPackagesPath != null)
			{
				Msfs2024Path = UserCfgOpt.Msfs2024InstalledPackagesPath;
			}
		}

		private static void AutoDetectFs2004Path()
		{
			if (!Directory.Exists(Fs2004Path) && FsRegistry.FS2004Path != null)
			{
				Fs2004Path = FsRegistry.FS2004Path;
			}
		}

		public static void AutoDetectSettings()
		{
			AutoDetectModelDefPath();
			AutoDetectFs2004Path();
			AutoDetectFsxPath();
			AutoDetectP3DPath();
			AutoDetectMsfs2020Path();
			AutoDetectMsfs2024Path();
		}

		#region Flight Simulator Settings

		[Description("The folder where FS2004 is installed")]
		[Category("FS")]
		[Browsable(true)]
		[DisplayName("FS2004 path")]
		[Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string Fs2004Path
		{
			get { return FSUtilsSettings.Default.FS2004Path; }
			set { FSUtilsSettings.Default.FS2004Path = value; }
		}

		[Description("The folder where FSX is installed")]
		[Category("FS")]
		[Browsable(true)]
		[DisplayName("FSX path")]
		[Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string FsxPath
		{
			get { return FSUtilsSettings.Default.FSXPath; }
			set { FSUtilsSettings.Default.FSXPath = value; }
		}

		[Description("The folder where FSX Steam Edition is installed")]
		[Category("FS")]
		[Browsable(false)]
		[DisplayName("FSX SE path")]
		[Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string FsxSePath
		{
			get { return FSUtilsSettings.Default.FSXSEPath; }
			set { FSUtilsSettings.Default.FSXSEPath = value; }
		}

		[Description("The folder where P3D v2 is installed")]
		[Category("FS")]
		[Browsable(true)]
		[DisplayName("P3D v2 path")]
		[Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string P3Dv2Path
		{
			get { return FSUtilsSettings.Default.P3Dv2Path; }
			set { FSUtilsSettings.Default.P3Dv2Path = value; }
		}

		[Description("The folder where P3D v3 is installed")]
		[Category("FS")]
		[Browsable(true)]
		[DisplayName("P3D v3 path")]
		[Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string P3Dv3Path
		{
			get { return FSUtilsSettings.Default.P3Dv3Path; }
			set { FSUtilsSettings.Default.P3Dv3Path = value; }
		}

		[Description("The folder where P3D v4 is installed")]
		[Category("FS")]
		[Browsable(true)]
		[DisplayName("P3D v4 path")]
		[Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string P3Dv4Path
		{
			get { return FSUtilsSettings.Default.P3Dv4Path; }
			set { FSUtilsSettings.Default.P3Dv4Path = value; }
		}

		[Description("The folder where P3D v5 is installed")]
		[Category("FS")]
		[Browsable(true)]
		[DisplayName("P3D v5 path")]
		[Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string P3Dv5Path
		{
			get { return FSUtilsSettings.Default.P3Dv5Path; }
			set { FSUtilsSettings.Default.P3Dv5Path = value; }
		}

		[Description("The folder where P3D v6 is installed")]
		[Category("FS")]
		[Browsable(true)]
		[DisplayName("P3D v6 path")]
		[Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string P3Dv6Path
		{
			get { return FSUtilsSettings.Default.P3Dv6Path; }
			set { FSUtilsSettings.Default.P3Dv6Path = value; }
		}

		[Description("The folder where P3D v1 is installed")]
		[Category("FS")]
		[Browsable(true)]
		[Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string P3DPath
		{
			get { return FSUtilsSettings.Default.P3DPath; }
			set { FSUtilsSettings.Default.P3DPath = value; }
		}

		[Description("The folder where MSFS 2020 is installed (folder containing Official and Community folders).")]
		[Category("FS")]
		[Browsable(true)]
		[DisplayName("MSFS 2020 path")]
		[Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string Msfs2020Path
		{
			get { return FSUtilsSettings.Default.MSFS2020Path; }
			set { FSUtilsSettings.Default.MSFS2020Path = value; }
		}

		[Description("The folder where MSFS 2024 is installed (folder containing Official and Community folders).")]
		[Category("FS")]
		[Browsable(true)]
		[DisplayName("MSFS 2024 path")]
		[Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string Msfs2024Path
		{
			get { return FSUtilsSettings.Default.MSFS2024Path; }
			set { FSUtilsSettings.Default.MSFS2024Path = value; }
		}

		[Description("Define which version of FS is the prime target")]
		[Category("FS")]
		[Browsable(true)]
		public static FsVersion PreferredFsVersion
		{
			get { return FSUtilsSettings.Default.PreferredFSVersion; }
			set { FSUtilsSettings.Default.PreferredFSVersion = value; }
		}

		[Description("The path to the FSX ModelDef.xml file")]
		[Category("FS")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string ModelDefPath
		{
			get { return FSUtilsSettings.Default.ModelDefPath; }
			set { FSUtilsSettings.Default.ModelDefPath = value; }
		}

		[Description("The path to the FS2004 MakeMdl.parts.xml file")]
		[Category("FS")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public static string MakeMdlPartsPath
		{
			get { return FSUtilsSettings.Default.MakeMdlPartsPath; }
			set { FSUtilsSettings.Default.MakeMdlPartsPath = value; }
		}
	}
	#endregion Flight Simulator Settings
}
