/*
 * Checks write access to the output folder and the writer settings for the chosen simulator
 * format, and returns before any export if either check fails. It then reads the
 * semicolon-separated options into flags and QMID levels and copies the flags into the static
 * ObjectWriterSettingsWrapper, which every writer reads. Each cell that holds scenery is then
 * exported in parallel by its own BglXWriter. The QMID levels decide the file name and folder, and
 * the cell index is appended where names would otherwise collide.
 */
using EvviRex.Autogen;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.Writer;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System.IO;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Writes each non-empty cell's scenery to a BGL file, optionally naming files or folders by
    /// QMID cell.
    /// </summary>
    public class ExportBgl : ProcStep
    {
        /// <summary>
        /// Process reads the arguments by position, and the options argument is optional: Process
        /// only reads it when more than three arguments are present.
        /// </summary>
        public ExportBgl() :
            base("ExportBGL", "Export XML objects to BGL file.", [3, 4], SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(StepArgumentType.FSVersion, "version", "FS version to export the BGL for.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Base filename of the exported BGL files.");
            AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to export the BGL files to");
            AddArgumentDefinition(StepArgumentType.ExportBglOptions, "options", "Optional options. KEEPXML specifies that the intermediate XML files should be kept. KEEPMDL specifies that the intermediate MDL files should be kept. KEEPX specifies that the intermediate X files should be kept. NODRAWCALLBATCHING specifies that models are exported without drawcall batching. NOCRASH specifies that models are exported without crash boxes. QMID4FOLDER specifies that the output BGL files should be organised in folders with QMID4 names. QMID7NAME specifies that the BGL files should have the name of hte QMID7 cell.");
        }

        override public void Process(List<GridCell> cells, string[] arguments)
        {
            string inputformat = arguments[0];
            string outputBasename = arguments[1];
            // Only the folder goes through StripQuotes; the basename is used exactly as given.
            string outputFolder = StripQuotes(arguments[2]);

            // Unrecognized version strings, FS2004 among them, fall back to the FS2004 BGL.
            EvviRex.Interfaces.Interfaces.ShortFormat format = inputformat switch
            {
                "FSX" => ShortFormat.BGL_X,
                "P3D v2" => ShortFormat.BGL_P2,
                "P3D v4" => ShortFormat.BGL_P4,
                "P3D v4.4" => ShortFormat.BGL_P44,
                _ => ShortFormat.BGL_9
            };

            // With no write access an error is logged and the step returns before any settings are
            // changed or files are written.
            if (FolderCanWrite.HasWriteAccessToFolder(outputFolder) == false)
            {
                RaiseEventLogMessage("No permission to write to folder " + outputFolder, EventLogLevel.Error);
                return;
            }

            // The settings check runs once before any export, and the step stops if it fails.
            if (new BglXWriter(null)
            {
                CheckSubWriterSettings = false,
            }.CheckSettingsCorrectForUsage(visualFeedback: false, format) == false)
            {
                return;
            }

            bool keepXML = false;
            bool keepMDL = false;
            bool keepX = false;
            bool nodrawcallbatching = false;
            bool noCrash = false;

            // Zero means the option is off; any positive level returned by ExtractQmid turns on
            // QMID file naming or QMID folder grouping.
            int qmidBasename = 0;
            int qmidFolder = 0;

            if (arguments.Length > 3)
            {
                // Tokens must match exactly, so for example "KEEPXML;NOCRASH" sets two flags,
                // while a misspelled or lowercase token is ignored without any message.
                string[] options = arguments[3].Split(';');
                foreach (string option in options)
                {
                    if (option == "KEEPXML")
                    {
                        keepXML = true;

                    }
                    else if (option == "KEEPMDL")
                    {
                        keepMDL = true;

                    }
                    else if (option == "KEEPX")
                    {
                        keepX = true;

                    }
                    else if (option == "NODRAWCALLBATCHING")
                    {
                        nodrawcallbatching = true;

                    }
                    else if (option == "NOCRASH")
                    {
                        noCrash = true;

                    }
                    else if (option.EndsWith("NAME"))
                    {
                        // Any token ending in NAME, such as QMID7NAME, lands here and sets the
                        // naming level; if two such tokens are given, the later one wins.
                        qmidBasename = EvviRex.scenProc.Steps.Arguments.StepArgument.ExtractQmid(option);

                    }
                    else if (option.EndsWith("FOLDER"))
                    {
                        qmidFolder = EvviRex.scenProc.Steps.Arguments.StepArgument.ExtractQmid(option);
                    }
                }
            }

            // These are static settings, set before the parallel loop so every writer sees the
            // same values.
            ObjectWriterSettingsWrapper.KeepXML = keepXML;
            ObjectWriterSettingsWrapper.KeepMDL = keepMDL;
            ObjectWriterSettingsWrapper.KeepXFile = keepX;
            // The option is a negative one, so drawcall batching stays on unless
            // NODRAWCALLBATCHING is given.
            ObjectWriterSettingsWrapper.DrawcallBatching = (nodrawcallbatching == false);
            ObjectWriterSettingsWrapper.NoCrash = noCrash;

            RaiseEventLogMessage("Exporting with basename " + outputBasename + " to folder " + outputFolder, EventLogLevel.Information);
            // Cells run concurrently, and the file names depend only on each cell's own data and
            // its index in the list. Cells with no scenery items are skipped and get no file.
            Parallel.ForEach(cells, cell =>
            {
                if (cell.Scenery.NumberOfItems() > 0)
                {
                    string basename;
                    if (qmidBasename > 0)
                    {
                        // A QMID name is added per cell; cells that share a QMID cell and folder
                        // also get the cell index so each writes its own file.
                        basename = outputBasename + TerrainLod.QMIDName(cell.GetBoundingBox().Center, qmidBasename);
                        // For each cell this scans the whole list. A clash needs another non-empty
                        // cell with the same QMID name and, when folders are on, the same QMID
                        // folder. For example, two such cells at indexes 0 and 3 get names ending
                        // in _0 and _3.
                        bool sharedName = cells.Exists(other => other != cell && other.Scenery.NumberOfItems() > 0
                            && TerrainLod.QMIDName(other.GetBoundingBox().Center, qmidBasename) == TerrainLod.QMIDName(cell.GetBoundingBox().Center, qmidBasename)
                            && (qmidFolder <= 0 || TerrainLod.QMIDName(other.GetBoundingBox().Center, qmidFolder) == TerrainLod.QMIDName(cell.GetBoundingBox().Center, qmidFolder)));
                        if (sharedName)
                        {
                            basename += "_" + cells.IndexOf(cell);
                        }
                    }
                    else
                    {
                        basename = outputBasename;
                    }

                    // With QMID folders, each file goes into a per-QMID folder with a scenery
                    // subfolder below the output folder.
                    string outputfoldername = qmidFolder > 0 ? Path.Combine(outputFolder, TerrainLod.QMIDName(cell.GetBoundingBox().Center, qmidFolder), "scenery") : outputFolder;

                    // Without QMID naming, several cells get the cell index as a suffix: basename
                    // Scen with 3 cells gives Scen_0.bgl, Scen_1.bgl and Scen_2.bgl.
                    string outputfilename = (qmidBasename > 0 ? $"{outputfoldername}{Path.DirectorySeparatorChar}{basename}.bgl" : (cells.Count > 1 ? $"{outputfoldername}{Path.DirectorySeparatorChar}{basename}_{cells.IndexOf(cell)}.bgl" : $"{outputfoldername}{Path.DirectorySeparatorChar}{basename}.bgl"));

                    // CreateDirectory also creates any missing parent folders, and it does not
                    // fail if a parallel cell has already created the same folder.
                    if (outputfoldername != null)
                    {
                        if (!Directory.Exists(outputfoldername))
                        {
                            Directory.CreateDirectory(outputfoldername);
                        }
                    }

                    // Path.Combine returns outputfilename unchanged when it is already absolute,
                    // so only relative folders end up anchored to the working directory.
                    new BglXWriter(null)
                    {
                        CheckSubWriterSettings = false,
                    }.Write(Path.Combine(Directory.GetCurrentDirectory(), outputfilename), cell.Scenery, format);
                }
            });
        }
    }
}
