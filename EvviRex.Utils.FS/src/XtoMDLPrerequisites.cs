/*
 * Checks that the runtime pieces XtoMDL needs are installed for the simulator whose executable is
 * given. CheckPrerequisites reads the file's version to pick a simulator, then runs a
 * redistributable package check chosen for that version and a DirectX 9.0c check. Each failing
 * check adds its error message and a download link to Errors. A file whose version maps to no
 * known simulator skips all checks and passes.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace EvviRex.Utils.FS
{
	public class XtoMdlPrerequisites
	{
		/// <summary>
		/// Maps each failure message to a download link; Dictionary.Add rejects a key that is
		/// already present, so the same message recorded twice on one instance throws.
		/// </summary>
		public Dictionary<string, string> Errors { get; } = new();

		/// <summary>
		/// Created by CheckRedistributable(FsVersion) before either version-based overload uses it.
		/// </summary>
		private RedistributablePackage _redistributablePackage;

		public bool CheckPrerequisites(string filename)
		{
			// Check the version
			FsVersion fsVersion = CheckVersion(filename);
			if (fsVersion != FsVersion.Unknown)
			{
				bool isRedistOk = CheckRedistributable(fsVersion);
				bool isDirectX90cOk = CheckDirectX();
				// Both checks have already run on the lines above, so Errors collects every
				// failure, not just the first one.
				return isRedistOk & isDirectX90cOk;
			}

			// A version that maps to no known simulator, such as one starting with "7.", skips
			// every check and counts as passing.
			return true;
		}

		private bool CheckDirectX()
		{
			DirectX dx = new DirectX();
			bool isInstalled = dx.CheckDirectX90cInstalled("XtoMDL");

			if (!isInstalled)
				Errors.Add(dx.Error, "https://www.microsoft.com/en-us/download/details.aspx?id=35");

			return isInstalled;
		}

		/// <summary>
		/// The download link on failure comes from the first version only; version2 is just passed
		/// on to CheckInstalled.
		/// </summary>
		private bool CheckRedistributable(RedistributablePackageVersion version,
			RedistributablePackageVersion version2 = RedistributablePackageVersion.Unknown)
		{
			if (!_redistributablePackage.CheckInstalled(version, "XtoMDL", version2))
			{
				Errors.Add(_redistributablePackage.Error, RedistributablePackage.DownloadLink(version));
				return false;
			}

			return true;
		}

		private bool CheckRedistributable(FsVersion version)
		{
			// A new instance on each call, so no state carries over from an earlier check.
			_redistributablePackage = new RedistributablePackage();

			if (version == FsVersion.FSX)
				return CheckRedistributable(RedistributablePackageVersion.VC8x64);

			if (version is FsVersion.Prepar3D or FsVersion.Prepar3Dv3)
				return CheckRedistributable(RedistributablePackageVersion.VC10x64);

			if (version is FsVersion.Prepar3Dv4 or FsVersion.Prepar3Dv5 or FsVersion.Prepar3Dv6)
			{
				// Both checks run before the results are tested, so each failure is recorded even
				// when the other check also fails.
				bool res1 = CheckRedistributable(RedistributablePackageVersion.VC12x64);
				bool res2 = CheckRedistributable(RedistributablePackageVersion.VC15x64,
					RedistributablePackageVersion.VC16x64);
				if (!res1 || !res2)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Maps FileVersion by prefix; for example, a value beginning "4." gives Prepar3Dv4. Each
		/// prefix includes the dot, so "0." does not match "10." and "4." does not match "40.".
		/// GetVersionInfo throws FileNotFoundException for a missing file.
		/// </summary>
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
			return FsVersion.Unknown;
		}
	}
}
