/*
 * Exports each grid cell's scenery to a BGL file through BGLXWriter, writing one file for each
 * cell that holds at least one item. Process reads the version, basename, folder and an optional
 * semicolon-separated option list by position. It checks that the folder can be written and that
 * the writer settings fit the chosen version, then writes the cells in parallel. Names come from
 * the basename, optionally with the cell index, or are built from TerrainLOD.QMIDName of the cell
 * centre when QMID options are given.
 */
using EvviRex.Autogen;
using EvviRex.LicenseHelper;
using EvviRex.ObjectWriter;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    public class ExportBGL : ProcStep
    {
        public ExportBGL() :
            base("Export XML objects to BGL file.",
            new[] { 3, 4 }, SplitGridRequirement.None, ProcStepStatus.Normal, ProductFeatures.Free, "None")
        {
            AddArgumentDefinition(StepArgumentType.FSVersion, "version", "FS version to export the BGL for.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Base filename of the exported BGL files.");
            AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to export the BGL files to");

            AddArgumentDefinition(StepArgumentType.ExportBglOptions, "options", "Optional options. " +
                "KEEPXML specifies that the intermediate XML files should be kept. " +
                "KEEPMDL specifies that the intermediate MDL files should be kept. " +
                "KEEPX specifies that the intermediate X files should be kept. " +
                "NODRAWCALLBATCHING specifies that models are exported without drawcall batching. " +
                "NOCRASH specifies that models are exported without crash boxes. " +
                "QMID4FOLDER specifies that the output BGL files should be organised in folders with QMID4 names. " +
                "QMID7NAME specifies that the BGL files should have the name of hte QMID7 cell.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string versionString = arguments[0];
            string outputBasename = arguments[1];
            // Surrounding double quotes are removed so a quoted folder path works as a plain path
            // in the write-access check and in the file names built below.
            string outputFolder = arguments[2].Trim('"');

            int writerIndex = 0;
            // Only the exact strings FSX, P3D v2 and P3D v4 map to indices 1, 2 and 3; any other
            // string leaves 0. The same index goes to the settings check and to every cell's Write
            // call.
            if (versionString == "FSX") writerIndex = 1;
            else if (versionString == "P3D v2") writerIndex = 2;
            else if (versionString == "P3D v4") writerIndex = 3;

            //Check filewritability
            if (!FolderCanWrite.HasWriteAccessToFolder(outputFolder))
            {
                RaiseEventLogMessage(String.Format("No permission to write to folder {0}", outputFolder), EvviRex.Interfaces.EventLogLevel.Error);
                return;
            }

            var writer = new BGLXWriter();
            writer.CheckSubWriterSettings = false;
            // This writer serves only the settings check; if the check fails the step returns here
            // without writing any cell.
            if (!writer.CheckSettingsCorrectForUsage(false, writerIndex)) return;

            //Optional arguments
            bool keepXML = false;
            bool keepMDL = false;
            bool keepX = false;
            bool noDrawcallBatching = false;
            bool noCrash = false;
            int qmidBasename = 0;
            int qmidFolder = 0;
            if (arguments.Length > 3)
            {
                var options = arguments[3].Split(';');
                foreach(var option in options)
                {
                    // Options are matched exactly and case-sensitively after the split, and
                    // unknown ones are ignored. A later QMID option of the same kind replaces an
                    // earlier one, and a level of 0 leaves QMID naming off.
                    if (option == "KEEPXML") keepXML = true;
                    else if (option == "KEEPMDL") keepMDL = true;
                    else if (option == "KEEPX") keepX = true;
                    else if (option == "NODRAWCALLBATCHING") noDrawcallBatching = true;
                    else if (option == "NOCRASH") noCrash = true;
                    else if (option.EndsWith("NAME")) qmidBasename = StepArgument.ExtractQMID(option);
                    else if (option.EndsWith("FOLDER")) qmidFolder = StepArgument.ExtractQMID(option);
                }
            }

            //Create ObjectWriterSettingsWrapper
            ObjectWriterSettingsWrapper settingsWrapper = new ObjectWriterSettingsWrapper();
            settingsWrapper.KeepXML = keepXML;
            settingsWrapper.KeepMDL = keepMDL;
            settingsWrapper.KeepXFile = keepX;
            settingsWrapper.DrawcallBatching = !noDrawcallBatching;
            settingsWrapper.NoCrash = noCrash;

            RaiseEventLogMessage(string.Format("Exporting with basename {0} to folder {1}", outputBasename, outputFolder), EvviRex.Interfaces.EventLogLevel.Information);
            // Cells are written concurrently; each iteration builds its own names and writer and
            // only reads the shared cells list and the captured options.
            Parallel.ForEach(cells, (GridCell cell) =>
            {
                if (cell.Scenery.NumberOfItems() > 0)
                {
                    string outputBasename1; //store the modified basename here per cell
                    // The QMID name comes from the cell's bounding box centre; cells whose centres
                    // fall in the same QMID cell and folder also get the cell index.
                    if (qmidBasename > 0) outputBasename1 = outputBasename + TerrainLOD.QMIDName(cell.GetBoundingBox().Center, qmidBasename);
                    else outputBasename1 = outputBasename;
                    // Without the suffix, two parallel iterations would write to the same path. If
                    // cells 2 and 5 both have items and share a QMID name, their basenames end in
                    // _2 and _5. Empty cells are left out of the check because they write nothing.
                    if (qmidBasename > 0 && cells.Exists(other => other != cell && other.Scenery.NumberOfItems() > 0
                        && TerrainLOD.QMIDName(other.GetBoundingBox().Center, qmidBasename) == TerrainLOD.QMIDName(cell.GetBoundingBox().Center, qmidBasename)
                        && (qmidFolder <= 0 || TerrainLOD.QMIDName(other.GetBoundingBox().Center, qmidFolder) == TerrainLOD.QMIDName(cell.GetBoundingBox().Center, qmidFolder))))
                        outputBasename1 += "_" + cells.IndexOf(cell);

                    string outputFolder1;
                    if (qmidFolder > 0) outputFolder1 = String.Format(@"{0}\{1}\scenery", outputFolder, TerrainLOD.QMIDName(cell.GetBoundingBox().Center, qmidFolder));
                    else outputFolder1 = outputFolder;

                    string outputFilename;
                    // QMID-named files get an index only from the check above. Otherwise basename
                    // obj with three cells gives obj_0.bgl, obj_1.bgl and obj_2.bgl, and empty
                    // cells still use up an index.
                    if (qmidBasename > 0) outputFilename = String.Format(@"{0}\{1}.bgl", outputFolder1, outputBasename1);
                    else if (cells.Count > 1) outputFilename = String.Format(@"{0}\{1}_{2}.bgl", outputFolder1, outputBasename1, cells.IndexOf(cell));
                    else outputFilename = String.Format(@"{0}\{1}.bgl", outputFolder1, outputBasename1);
                    if (!Directory.Exists(outputFolder1)) Directory.CreateDirectory(outputFolder1);
                    var cellWriter = new BGLXWriter();
                    cellWriter.CheckSubWriterSettings = false;
                    // Path.Combine returns a rooted outputFilename unchanged, so only relative
                    // folders are resolved against the current directory.
                    cellWriter.Write(Path.Combine(Directory.GetCurrentDirectory(), outputFilename), cell.Scenery, writerIndex);
                }
            });
        }
    }
}
