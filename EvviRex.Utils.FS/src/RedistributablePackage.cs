/*
 * Decides whether a 64-bit Visual C++ runtime is present. CheckInstalled asks IsInstalled about
 * one or two versions and, on failure, leaves a prompt in Error that names the first version.
 * IsInstalled looks for side-by-side folders for the oldest version, and for the others reads the
 * Installed and Minor values through InstalledValue, always in the 64-bit registry view.
 * DownloadLink picks an address by version for the caller to offer.
 */
using System.IO;
using Microsoft.Win32;

namespace EvviRex.Utils.FS
{
	public enum RedistributablePackageVersion
	{
		Unknown,
		VC8x64,
		VC10x64,
		VC12x64,
		VC15x64,
		VC16x64
	}

	/// <summary>
	/// Checks whether a 64-bit Visual C++ runtime is installed, from the keys and folders its
	/// installer leaves.
	/// </summary>
	public class RedistributablePackage
	{
		public string Error { get; private set; }

		/// <summary>
		/// True when version, or version2 unless Unknown, is installed; else Error tells the user.
		/// </summary>
		public bool CheckInstalled(RedistributablePackageVersion version, string toolName,
			RedistributablePackageVersion version2 = RedistributablePackageVersion.Unknown)
		{
			// version2 is checked only when it is not Unknown, so a caller can accept either of
			// two runtimes; the message below names only version.
			if (IsInstalled(version) || (version2 != RedistributablePackageVersion.Unknown && IsInstalled(version2)))
				return true;

			// Error is set only here and is not cleared by a later success, so read it only after
			// a false result.
			Error = $"{toolName} requires the Visual C++ {Name(version)} redistributable (x64) and it is not installed. Do you want to download it now?";
			return false;
		}

		public static string DownloadLink(RedistributablePackageVersion version)
		{
			return version is RedistributablePackageVersion.VC15x64 or RedistributablePackageVersion.VC16x64
				? "https://aka.ms/vs/17/release/vc_redist.x64.exe"
				: "https://learn.microsoft.com/cpp/windows/latest-supported-vc-redist";
		}

		private static string Name(RedistributablePackageVersion version) => version switch
		{
			RedistributablePackageVersion.VC8x64 => "2005",
			RedistributablePackageVersion.VC10x64 => "2010",
			RedistributablePackageVersion.VC12x64 => "2013",
			RedistributablePackageVersion.VC15x64 => "2017",
			RedistributablePackageVersion.VC16x64 => "2019",
			_ => version.ToString()
		};

		private static bool IsInstalled(RedistributablePackageVersion version)
		{
			switch (version)
			{
				case RedistributablePackageVersion.VC8x64:
					// For this version, presence is taken from a matching folder under WinSxS
					// rather than from the registry.
					string sxs = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows), "WinSxS");
					return Directory.Exists(sxs) && Directory.GetDirectories(sxs, "amd64_microsoft.vc80.crt_*").Length > 0;
				case RedistributablePackageVersion.VC10x64:
					return InstalledValue(@"SOFTWARE\Microsoft\VisualStudio\10.0\VC\VCRedist\x64", out _);
				case RedistributablePackageVersion.VC12x64:
					return InstalledValue(@"SOFTWARE\Microsoft\VisualStudio\12.0\VC\Runtimes\x64", out _);
				case RedistributablePackageVersion.VC15x64:
				case RedistributablePackageVersion.VC16x64:
					// 2015 to 2022 share one key; Minor tells the release (10+ is 2017, 20+ is 2019).
					return InstalledValue(@"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x64", out int minor) &&
						minor >= (version == RedistributablePackageVersion.VC15x64 ? 10 : 20);
				default:
					return false;
			}
		}

		/// <summary>
		/// True only when the key exists and Installed holds the int 1. minor is then Minor, or 0
		/// when Minor is absent, and it stays 0 on any false result. For example, Installed=1 and
		/// Minor=24 give true and 24, which passes both the VC15x64 check (at least 10) and the
		/// VC16x64 check (at least 20).
		/// </summary>
		private static bool InstalledValue(string keyName, out int minor)
		{
			minor = 0;
			using RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(keyName);
			if (key == null || !(key.GetValue("Installed") is int installed) || installed != 1)
				return false;
			minor = key.GetValue("Minor") as int? ?? 0;
			return true;
		}
	}
}
