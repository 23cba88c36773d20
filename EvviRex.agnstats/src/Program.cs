/*
 * Command-line tool that takes exactly one folder path, detects file-system settings, then
 * generates and prints statistics for that folder; any other argument count only prints usage.
 */
using System.IO;
using EvviRex.Autogen;
using EvviRex.Utils.FS;
namespace EvviRex.agnstats;

static class AgnStats {
	private static void Main(string[] args) {
		if (args.Length != 1) {
			PrintUsageInformation();
			return;
		}
		
		FsUtilsSettingsWrapper.AutoDetectSettings();
		GenerateStats(args[0]);
	}
	private static void PrintUsageInformation() {
		System.Console.WriteLine("agnstats by Jane Doe");
		System.Console.WriteLine("Generate statistics for folder with AGN files");
		System.Console.WriteLine("Usage: agnstats <folder>");
	}

	private static void GenerateStats(string folder) {
		// A missing folder gets a console message instead of statistics, and Main still returns
		// normally.
		if (Directory.Exists(folder)) {
			AutogenStatistics stats = new AutogenStatistics();
			stats.Generate(folder);
			stats.Print(folder);
		} else {
			System.Console.WriteLine("Folder doesn't exist: " + folder);
		}
	}
}
