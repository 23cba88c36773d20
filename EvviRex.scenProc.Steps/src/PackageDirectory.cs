using System.IO.Compression;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Interfaces.Events;

// ReSharper disable once CheckNamespace
namespace EvviRex.scenProc.Steps;

/// <summary>
/// Package a directory as a ZIP file
/// </summary>
public class PackageDirectory : ProcStep
{
    #region Constructor and Finalizer

    /// <summary>
    /// Initializes a new instance of the ProcStep class.
    /// </summary>
    public PackageDirectory() : base("PackageDirectory", "Package a directory as a ZIP file.",
        [5], SplitGridRequirement.None, ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.Folder, "inFolder", "The folder to pack.");
        AddArgumentDefinition(StepArgumentType.Folder, "outFolder", "The folder to place the packed ZIP file.");
        AddArgumentDefinition(StepArgumentType.BaseFilename, "basename",
            "The basename of the ZIP file to create.");
        AddArgumentDefinition(StepArgumentType.String, "excludeFolders",
            "Names of sub folders to exclude from the packed ZIP file.");
        AddArgumentDefinition(StepArgumentType.String, "excludeFile",
            "Substring of filenames that should be excluded from the packed ZIP file.");
    }

    #endregion

    #region IProcStep Members

    /// <summary>
    /// Process a the cells in the specified list of cells using
    /// the argument values specified
    /// </summary>
    /// <param name="cells">List with GridCell instances to process</param>
    /// <param name="arguments">The argument values needed by the step</param>
    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Arguments are read by position, so their order must match the order of the argument
        // definitions in the constructor.
        var folder = arguments[0];
        var outFolder = arguments[1];
        var basename = arguments[2];
        var exclFolder = new List<string>();
        // Folder names are separated by semicolons; empty entries are dropped, so an empty
        // argument excludes nothing.
        foreach (var item in arguments[3].Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
        {
            exclFolder.Add(item);
        }
        var exclFile = new List<string>();
        foreach (var item in arguments[4].Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
        {
            exclFile.Add(item);
        }

        RaiseEventLogMessage($"Creating package {basename}.zip from folder {folder}...", EventLogLevel.Information);
        // An existing ZIP of the same name is deleted first, because opening in Create mode would
        // otherwise fail on an existing file.
        var zipFilename = Path.Combine(outFolder, $"{basename}.zip");
        // Remove existing pack file if found
        if (File.Exists(zipFilename))
        {
            File.Delete(zipFilename);
        }

        // Pack the directory
        using (var archive = ZipFile.Open(zipFilename, ZipArchiveMode.Create))
        {
            // Only files are listed, so empty subfolders get no entry in the archive.
            var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
            var nrFiles = files.Length;
            for (var i = 0; i < nrFiles; i++)
            {
                // Progress runs from 0 up to (n-1)/n and never reports 1; with zero files the loop
                // body never runs.
                RaiseProgressMessage(Convert.ToDouble(i) / Convert.ToDouble(nrFiles), "Packing directory");
                var file = files[i];
                // A file is packed only when neither its folder chain nor its name matches an
                // exclusion.
                if (IsExcludedFolder(file, exclFolder) == false && IsExcludedFile(file, exclFile) == false)
                {
                    // Note that prefix is hardcoded in this case.
                    archive.CreateEntryFromFile(file, file.Replace(folder + "\\",""));
                }
            }
        }

        RaiseEventLogMessage("Finished packing directory.", EventLogLevel.Information);
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// See if the specified file is in a folder that should be excluded
    /// </summary>
    /// <param name="file">Path to file</param>
    /// <param name="exclFolder">Names of folders to be excludeded</param>
    /// <returns></returns>
    private static bool IsExcludedFolder(string file, List<string> exclFolder)
    {
        // Walks up every ancestor of the file, so an excluded name matches at any depth, including
        // folders above the packed folder itself.
        var folder = Path.GetDirectoryName(file);
        while (!string.IsNullOrEmpty(folder))
        {
            var subFolder = Path.GetFileName(folder);
            // Folder names are matched exactly and case-sensitively through List.Contains.
            if (exclFolder.Contains(subFolder))
            {
                return true;
            }
            folder = Path.GetDirectoryName(folder);
        }

        return false;
    }

    /// <summary>
    /// See if the file name should be excluded
    /// </summary>
    /// <param name="file">The file name</param>
    /// <param name="exclFiles">List with file name parts indicating which filenames should be excluded</param>
    /// <returns>True if file should be excluded</returns>
    private static bool IsExcludedFile(string file, List<string> exclFiles)
    {
        // Any listed substring anywhere in the full path excludes the file, so short substrings
        // can also match folder names.
        return exclFiles.Any(file.Contains);
    }

    #endregion

}
