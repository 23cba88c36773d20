/*
 * Writes each grid cell's terrain vector features to BGL files using the external shp2vec
 * compiler. Process reads the folder, basename, options and prefix arguments. For every cell
 * holding features matched by a TVECTYPE filter, it writes one XML and SHP pair per non-MSFS_
 * vector type into a per-cell temp folder, runs shp2vec there, copies the resulting .bgl files to
 * the output folder and deletes the temp folder. The _appendCells field carries the REPLACECELLS
 * choice from Process to CompileBgl, so it must be set before CompileBgl runs.
 */
#region Using directives

using EvviRex.Autogen;
using EvviRex.Interfaces.Events;
using EvviRex.Object.Writer;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

#endregion

namespace EvviRex.scenProc.Steps;

public class ExportTVecBgl : ProcStep
{
	#region section -- Constructor --

	public ExportTVecBgl()
		: base("ExportTVecBGL", "Export terrain vector features to BGL file.", [2, 3, 4],
			SplitGridRequirement.None, ProcStepStatus.Normal, "None")
	{
		// The definitions are added in the order Process reads them: arguments[0] folder, [1]
		// basename, [2] options, [3] prefix.
		AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to save the BGL files to.");
		AddArgumentDefinition(StepArgumentType.BaseFilename, "basename",
			"Basename of the output BGL files.");
		AddArgumentDefinition(StepArgumentType.ExportTerrainVectorOptions, "options",
			"Optional options. Possible values: REPLACECELLS to specify the terrain vectors should " +
			"replace instead of append to existing scenery. QMID4FOLDER specifies that the output BGL files should be organised " +
			"in folders with QMID4 names. QMID7NAME specifies that the BGL files should have the name of hte QMID7 cell.");
		AddArgumentDefinition(StepArgumentType.String, "prefix",
			"Prefix to use for the BGL file names.");
	}

	#endregion

	#region section -- Private Methods and Functions --

	/// <summary>
	/// Reset to true at the start of every Process call and cleared only by the REPLACECELLS
	/// option; CompileBgl reads it to decide whether to pass -ADDTOCELLS.
	/// </summary>
	private bool _appendCells;

	/// <summary>
	/// Prefix for each vector type's intermediate XML and SHP files, e.g. ROAD with bglName "roads"
	/// gives "rdxroads". Any non-MSFS_ VectorType missing here throws KeyNotFoundException as soon
	/// as a cell has features of that type.
	/// </summary>
	private readonly Dictionary<VectorType, string> _prefixDict = new()
	{
		{ VectorType.ROAD, "rdx" },
		{ VectorType.RAILROAD, "rrx" },
		{ VectorType.UTILITY, "utx" },
		{ VectorType.AIRPORTBOUND, "flx" },
		{ VectorType.EXCLUSION, "exx" },
		{ VectorType.FREEWAYTRAFFIC, "fwx" },
		{ VectorType.PARK, "pkx" },
		{ VectorType.SHORELINE, "hlx" },
		{ VectorType.STREAM, "stx" },
		{ VectorType.WATERPOLY, "hpx" },
		{ VectorType.WATERPOLYGPS, "hgx" }
	};

	#endregion

	public override void Process(List<GridCell> cells, string[] arguments)
	{
		string folder = StripQuotes(arguments[0]);
		string basename = StripQuotes(arguments[1]);
		int nameQmidLevel = 0;
		int folderQmidLevel = 0;
		_appendCells = true;
		if (arguments.Length > 2)
		{
			// Options are ';'-separated and matched by exact text or by suffix:
			// "REPLACECELLS;QMID7NAME" turns off appending and sets the name level from
			// ExtractQmid. Options matching none of the three forms are ignored, and a level of 0
			// keeps the plain basename or folder.
			foreach (var opt in arguments[2].Split(';'))
			{
				if (opt == "REPLACECELLS")
				{
					_appendCells = false;
				}
				else
				{
					if (opt.EndsWith("NAME"))
					{
						nameQmidLevel = StepArgument.ExtractQmid(opt);
					}
					else
					{
						if (opt.EndsWith("FOLDER"))
						{
							folderQmidLevel = StepArgument.ExtractQmid(opt);
						}
					}
				}
			}
		}

		string tilePrefix = string.Empty;
		if (arguments.Length > 3)
		{
			// Prepended to every copied BGL file name in MoveBgl; unlike the first two arguments
			// it is not passed through StripQuotes.
			tilePrefix = arguments[3];
		}

		// The shp2vec executable must exist before any cell is touched; otherwise the step logs an
		// error and returns with nothing written.
		if (!File.Exists(ObjectWriterSettingsWrapper.shp2vecPath))
		{
			RaiseEventLogMessage("shp2vec path not specified, please set it in the options", EventLogLevel.Error);
			return;
		}

		// Cells where this filter matches no feature are skipped entirely, with no temp folder and
		// no shp2vec run.
		var filterEmpty = new FilterEvaluator("TVECTYPE=\"*\"",
			FilterEvaluator.FilterObjectType.Feature);
		var individualFilters = new Dictionary<VectorType, FilterEvaluator>();
		// Built once before the cell loop and reused per cell; MSFS_ types are excluded here and
		// in the write loop, so both loops must keep the same exclusion or the dictionary lookup
		// fails.
		foreach (VectorType vType in Enum.GetValues<VectorType>())
		{
			if (!vType.ToString().StartsWith("MSFS_"))
			{
				individualFilters.Add(vType, new FilterEvaluator($"TVECTYPE={vType}",
					FilterEvaluator.FilterObjectType.Feature));
			}
		}
		foreach (GridCell cell in cells)
		{
			var filteredFeatures = cell.FilteredFeatures(filterEmpty);
			// The position in the cells list names the temp folder and the file suffixes, so it
			// must be the same value for CreateTempFolder and RemoveTempFolder.
			int cellIdx = cells.IndexOf(cell);
			if (filteredFeatures.Count > 0)
			{
				string bglName = nameQmidLevel > 0
					? $"{TerrainLod.QMIDName(cell.GetBoundingBox().Center, nameQmidLevel)}"
					: basename;
				string bglPath;
				// With a folder level, output goes to folder\<QMID name>\scenery, giving one
				// subfolder per QMID cell of that level.
				if (folderQmidLevel > 0)
				{
					bglPath =
						$"{folder}\\{TerrainLod.QMIDName(cell.GetBoundingBox().Center, folderQmidLevel)}\\scenery";
				}
				else
				{
					bglPath = folder;
				}
				string tempFolder = CreateTempFolder(cellIdx);
				string bglBasename = bglName;
				// Without QMID naming, several cells would all produce the same basename, so the
				// cell index is appended; for example "roads" for cell 3 becomes "roads_3". A
				// single cell keeps the bare basename. With QMID naming, cells that share a QMID
				// cell and folder also get the index so each keeps its own BGL.
				bool sharedName = nameQmidLevel > 0 && cells.Exists(other => other != cell && other.FilteredFeatures(filterEmpty).Count > 0
					&& TerrainLod.QMIDName(other.GetBoundingBox().Center, nameQmidLevel) == bglName
					&& (folderQmidLevel <= 0 || TerrainLod.QMIDName(other.GetBoundingBox().Center, folderQmidLevel) == TerrainLod.QMIDName(cell.GetBoundingBox().Center, folderQmidLevel)));
				if (((nameQmidLevel == 0) && (cells.Count > 1)) || sharedName)
				{
					bglBasename += "_" + cellIdx;
				}
				var shpWriter = new Shp2VecSoureWriter();
				foreach (VectorType vType in Enum.GetValues(typeof(VectorType)))
				{
					if (!vType.ToString().StartsWith("MSFS_"))
					{
						var cellFilteredFeatures = cell.FilteredFeatures(individualFilters[vType]);
						if (cellFilteredFeatures.Count > 0)
						{
							// Water polygons and airport boundaries are written as closed shapes,
							// and every other type as open.
							bool bClosed = vType == VectorType.WATERPOLY || vType == VectorType.AIRPORTBOUND;
							string fileBasename =
								$"{tempFolder}\\{_prefixDict[vType]}{bglName}";
							// Without QMID naming the intermediate names always carry the cell
							// index, even when there is only one cell, e.g. "rdxroads_0".
							if (nameQmidLevel == 0)
							{
								fileBasename += ("_" + cellIdx);
							}
							string xmlName = fileBasename + ".xml";
							string shpName = fileBasename + ".shp";
							shpWriter.WriteXML(xmlName, vType);
							Shp2VecSoureWriter.WriteSHP(cellFilteredFeatures, shpName, bClosed);
						}
					}
				}

				// Order matters: shp2vec must finish before the .bgl files can be copied, and the
				// temp folder with all intermediate files is deleted only after the copy.
				CompileBgl(bglBasename, tempFolder);
				MoveBgl(tempFolder, bglPath, tilePrefix);
				RemoveTempFolder(cellIdx);
			}
		}
	}

	/// <summary>
	/// Copies rather than moves; the source .bgl files are removed later along with the temp
	/// folder. Existing targets are overwritten, and a target locked for writing is logged as an
	/// error and skipped while the remaining files are still copied.
	/// </summary>
	private void MoveBgl(string fromFolder, string toFolder, string prefix)
	{
		if (!Directory.Exists(toFolder))
		{
			Directory.CreateDirectory(toFolder);
		}
		var bgls = Directory.GetFiles(fromFolder, "*.bgl");
		foreach (string bgl in bgls)
		{
			string fileName = toFolder + "\\" + prefix + Path.GetFileName(bgl);
			if (FileLocked.IsFileLocked(fileName, FileAccess.Write))
			{
				RaiseEventLogMessage($"File locked unable to write: {fileName}",
					EventLogLevel.Error);
			}
			else
			{
				File.Copy(bgl, fileName, true);
			}
		}
	}

	/// <summary>
	/// CreateTempFolder and RemoveTempFolder both derive the path from the index alone, so they
	/// must receive the same cellIdx.
	/// </summary>
	private static string BuildFolder(int index)
	{
		string folder = TempFolder.TempFolderPath($"cell{index}");
		return folder;
	}

	private static string CreateTempFolder(int index)
	{
		string folder = BuildFolder(index);

		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		return folder;
	}

	private static void RemoveTempFolder(int index)
	{
		Directory.Delete(BuildFolder(index), true);
	}

	private void CompileBgl(string basename, string compilePath)
	{
		// Runs shp2vec in the temp folder with "." and the BGL basename as arguments, plus
		// -ADDTOCELLS unless REPLACECELLS was given. Both output streams are read asynchronously
		// into the event log, and WaitForExit blocks until the compiler finishes.
		using var process = new Process();
		process.StartInfo.WorkingDirectory = compilePath;
		process.StartInfo.UseShellExecute = false;
		process.StartInfo.RedirectStandardOutput = true;
		process.StartInfo.RedirectStandardError = true;
		process.StartInfo.FileName = ObjectWriterSettingsWrapper.shp2vecPath;
		process.StartInfo.ArgumentList.Add(".");
		process.StartInfo.ArgumentList.Add(basename);
		if (_appendCells)
		{
			process.StartInfo.ArgumentList.Add("-ADDTOCELLS");
		}

		process.StartInfo.CreateNoWindow = true;
		process.OutputDataReceived += ProcessOutputHandler;
		process.ErrorDataReceived += ProcessOutputHandler;

		process.Start();
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
		process.WaitForExit();
	}

	/// <summary>
	/// Lines containing "unable to open" are logged as errors and all others as information; null
	/// or empty lines, such as the one marking end of stream, are dropped.
	/// </summary>
	private void ProcessOutputHandler(object sendingProcess,
		DataReceivedEventArgs outLine)
	{
		if (!string.IsNullOrEmpty(outLine.Data))
		{
			var level = outLine.Data.Contains("unable to open") ? EventLogLevel.Error : EventLogLevel.Information;
			RaiseEventLogMessage(outLine.Data, level);
		}
	}
}
