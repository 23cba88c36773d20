/*
 * Writes the grid cells' scenery as an MSFS package project, with glTF models and exclude
 * polygons, and can then compile the package. Process checks that the output folder can be
 * written, gives every object model without a file path one inside that folder, and then makes
 * three passes. A sequential pass writes the project for each cell that has scenery or exclude
 * features. A parallel pass writes each cell's scenery and its exclude shapefile with XML. If the
 * options ask for it, a final step compiles the package. Each pass asks GetSceneryPackageWriter
 * for a new writer.
 */
namespace EvviRex.scenProc.Steps;
using EvviRex.Interfaces;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Writer;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using FsVersion = EvviRex.Utils.FS.FsVersion;
using ShortFormat = EvviRex.Interfaces.Interfaces.ShortFormat;
using EventLogLevel = EvviRex.Interfaces.Events.EventLogLevel;

/// <summary>
/// Export to the MSFS XML and glTF format, optionally starts the packager.
/// </summary>
public class ExportMsfs : ProcStep
{
    /// <summary>
    /// Five arguments are defined below; Process reads the options at index 4 only when the array
    /// is longer than four, so they can be left out.
    /// </summary>
    public ExportMsfs() : base("ExportMSFS", "Export scenery to XML and glTF files for MSFS packager tool.", [4, 5], SplitGridRequirement.None)
    {
        this.AddArgumentDefinition(StepArgumentType.MsfsVersion, "version", "MSFS 2024 version to export for.");
        this.AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Base filename of the exported package files.");
        this.AddArgumentDefinition(StepArgumentType.BaseFilename, "projectName", "Name of the MSFS package project.");
        this.AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to export the package to");
        this.AddArgumentDefinition(StepArgumentType.ExportMsfsOptions, "options", "Optional options, possible values are: COMPILE_PACKAGE to run the fspackagetool after export.");
    }

    /// <summary>
    /// Export to gltf, one per gridcell if there's objects in the cell.
    /// </summary>
    /// <param name="cells">All cells.</param>
    /// <param name="arguments">Arguments passed by the user.</param>
    public override void Process(List<GridCell> cells, string[] arguments)
    {
        MsfsVersionValues msfsVersion = StepArgument.GetEnumerationValue<MsfsVersionValues>(arguments[0]);
        string outputBasename = arguments[1];
        string outputProjectName = arguments[2];
        string outputFolder = arguments[3];
        // A substring test, so COMPILE_PACKAGE is found anywhere inside a longer options string.
        bool compilePackage = arguments.Length > 4 && arguments[4].Contains("COMPILE_PACKAGE");

        // Returns before anything is written, logging only the error.
        if (!FolderCanWrite.HasWriteAccessToFolder(outputFolder))
        {
            this.RaiseEventLogMessage("No permission to write to folder " + outputFolder, EventLogLevel.Error);
            return;
        }

        this.RaiseEventLogMessage($"Exporting for {msfsVersion} with basename {outputBasename} to folder {outputFolder}", EventLogLevel.Information);

        int numCells = cells.Count;

        // Must run before any writer is used, because the model writer saves each model to the
        // FilePath set there.
        SetObjectModelFilePath(cells, outputFolder);

        foreach (GridCell cell in cells)
        {
            List<BaseFeature> exclude =
                cell.FilteredFeatures(new FilterEvaluator("TVECTYPE=MSFS_EXCLUDE",
                    FilterEvaluator.FilterObjectType.Feature));
            // A cell with exclude features but no scenery still gets a project written, with the
            // last argument telling the writer that excludes exist.
            if (cell.Scenery.NumberOfItems() > 0 | exclude.Count > 0)
            {
                // Every cell in this pass uses the same path with no cell suffix.
                string outPath = Path.Combine(outputFolder, outputBasename);
                if (this.GetSceneryPackageWriter() is SceneryPackageWriter fileWriter)
                {
                    fileWriter.PackageName = outputProjectName;
                    fileWriter.MsfsVersion = MsfsVersionToFsVersion(msfsVersion);
                    fileWriter.WriteProject(outPath, cell.Scenery, exclude.Count > 0);
                }
            }
        }

        // Each iteration gets its own writer, and package settings are applied only when that
        // writer is a SceneryPackageWriter.
        Parallel.ForEach(cells, cell =>
        {
            int index = cells.IndexOf(cell);

            // write to gltf (scenery + textures).
            if (cell.Scenery.NumberOfItems() > 0)
            {
                ISceneryWriter sceneryWriter = this.GetSceneryPackageWriter();

                if (sceneryWriter is SceneryPackageWriter fileWriter)
                {
                    fileWriter.PackageName = outputProjectName;
                    fileWriter.MsfsVersion = MsfsVersionToFsVersion(msfsVersion);
                }
                string outPath = Path.Combine(outputFolder, outputBasename);

                if (numCells > 1)
                {
                    // With several cells, each output gets its list position as a suffix, e.g.
                    // basename "city" with three cells gives "city_cell0" to "city_cell2". A
                    // single cell uses plain "city".
                    outPath += $"_cell{index}";
                }

                sceneryWriter.Write(outPath, cell.Scenery, GetShortFormat(msfsVersion));
            }

            // write exclude polygons, can be in cells without any other objects.
            List<BaseFeature> exclude = cell.FilteredFeatures(new FilterEvaluator("TVECTYPE=MSFS_EXCLUDE", FilterEvaluator.FilterObjectType.Feature));
            if (exclude.Count > 0)
            {
                // Exclude files go under PackageSources/scene in the output folder, not next to
                // the scenery files.
                string basePath = Path.Combine(outputFolder, "PackageSources", "scene", outputBasename);
                if (numCells > 1)
                {
                    basePath += $"_cell{index}";
                }
                string xmlPath = basePath + "_exlcude.xml";
                string shpPath = basePath + "_exlcude.shp";
                Shp2VecSoureWriter shp2Vec = new Shp2VecSoureWriter();
                // The shapefile is written through a static call; the instance then writes the XML
                // for the MSFS_EXCLUDE vector type.
                Shp2VecSoureWriter.WriteSHP(exclude, shpPath, false);
                shp2Vec.WriteXML(xmlPath, VectorType.MSFS_EXCLUDE);
            }

        });

        // Runs only after the parallel writes have all finished, on the project file named
        // projectName + "_Project.xml".
        if (compilePackage)
        {
            if (this.GetSceneryPackageWriter() is SceneryPackageWriter sceneryPackageWriter)
            {
                sceneryPackageWriter.MsfsVersion = MsfsVersionToFsVersion(msfsVersion);
                sceneryPackageWriter.CompilePackage(outputProjectName + "_Project.xml", outputFolder);

            }
        }

    }

    static FsVersion MsfsVersionToFsVersion(MsfsVersionValues msfsVersion)
    {
        // Any value other than MSFS2024 maps to MSFS2020; GetShortFormat below follows the same
        // rule.
        return msfsVersion == MsfsVersionValues.MSFS2024 ? FsVersion.MSFS2024 : FsVersion.MSFS2020;
    }

    static ShortFormat GetShortFormat(MsfsVersionValues msfsVersion)
    {
        return msfsVersion == MsfsVersionValues.MSFS2024 ? ShortFormat.MSFS_2024_PACKAGE : ShortFormat.MSFS_2020_PACKAGE;
    }

    // setting a name here so the model writer knows where to save it.
    static void SetObjectModelFilePath(List<GridCell> cells, string outputFolder)
    {
        // A folder without a colon counts as relative and is resolved against the current
        // directory, e.g. "out" becomes <cwd>/out.
        if (!outputFolder.Contains(":"))
        {
            outputFolder = Path.Combine(Directory.GetCurrentDirectory(), outputFolder);
        }

        foreach (GridCell cell in cells)
        {
            foreach (ObjectModel model in cell.Scenery.ObjectModelList)
            {
                if (string.IsNullOrEmpty(model.FilePath))
                {
                    // Only models without a path get one. ChangeExtension also replaces an
                    // extension in the name, so "house.bgl" becomes <folder>/house.gltf.
                    model.FilePath = Path.ChangeExtension(Path.Combine(outputFolder, model.Name), ".gltf");
                }
            }
        }
    }

    /// <summary>
    /// Virtual so a subclass can supply another ISceneryWriter; Process then skips the
    /// package-specific settings and project steps for writers that are not SceneryPackageWriter.
    /// </summary>
    protected virtual ISceneryWriter GetSceneryPackageWriter()
    {
        return new SceneryPackageWriter();
    }
}
