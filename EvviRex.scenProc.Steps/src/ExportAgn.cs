/*
 * Exports the autogen tiles of grid cells to AGN files in a chosen folder. Process first checks
 * write access and stops if it is missing; then CheckObjectLimits warns about overfull cells, and
 * the cells are handled in parallel. Each worker counts its tile into one shared statistics object
 * and, if the tile has objects, encodes it to the folder. After all workers finish, PrintAGNStats
 * logs the per-type totals and the number of files attempted is reported.
 */
using EvviRex.Autogen;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Writes one AGN file per cell whose autogen tile holds objects, with the encoder chosen by
    /// simulator version.
    /// </summary>
    public class ExportAgn : ProcStep
    {
        /// <summary>
        /// Takes exactly two arguments, read by position in Process: the version first, then the
        /// folder.
        /// </summary>
        public ExportAgn() :
            base("ExportAGN", "Export AGN objects to file.", [2], SplitGridRequirement.After, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(StepArgumentType.FSVersion, "version", "FS version to export for.");
            AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to write the AGN files to.");
        }

        /// <summary>
        /// Logs one line per object type whose total is above zero, so an export with no objects
        /// logs none of these lines.
        /// </summary>
        private void PrintAGNStats(AutogenStatistics agnStats)
        {
            if (agnStats.NumberOfBuildings > 0)
            {
                RaiseEventLogMessage("Created " + agnStats.NumberOfBuildings + " generic buildings objects", EventLogLevel.Information);
            }
            if (agnStats.NumberOfRectVegetation > 0)
            {
                RaiseEventLogMessage("Created " + agnStats.NumberOfRectVegetation + " rectangular vegetation objects", EventLogLevel.Information);
            }
            if (agnStats.NumberOfPolyVegetation > 0)
            {
                RaiseEventLogMessage("Created " + agnStats.NumberOfPolyVegetation + " polygonal vegetation objects", EventLogLevel.Information);
            }
            if (agnStats.NumberOfPolyBuilding > 0)
            {
                RaiseEventLogMessage("Created " + agnStats.NumberOfPolyBuilding + " polygonal building objects", EventLogLevel.Information);
            }
            if (agnStats.NumberOfLibObject > 0)
            {
                RaiseEventLogMessage("Created " + agnStats.NumberOfLibObject + " library objects", EventLogLevel.Information);
            }
            if (agnStats.NumberOfRowHouse > 0)
            {
                RaiseEventLogMessage("Created " + agnStats.NumberOfRowHouse + " row house objects", EventLogLevel.Information);
            }
        }

        override public void Process(List<GridCell> cells, string[] arguments)
        {
            string fsversion = arguments[0];
            // Quotes around the folder argument are removed before the path is checked and handed
            // to the encoders.
            string outputFolder = StripQuotes(arguments[1]);

            RaiseEventLogMessage($"Writing AGN files to folder {outputFolder}", EventLogLevel.Information);

            // Returning here skips everything below, so neither the limit warnings nor the
            // statistics or file count are logged.
            if (FolderCanWrite.HasWriteAccessToFolder(outputFolder) == false)
            {
                RaiseEventLogMessage($"No permission to write to folder {outputFolder}", EventLogLevel.Error);
                return;
            }

            int createdAutogen = 0;

            AutogenStatistics agnStats = new AutogenStatistics();

            // Runs sequentially before the parallel loop, so its warnings come before any encoding
            // messages.
            CheckObjectLimits(cells);

            // Cells are processed in no fixed order, so failure messages from different cells can
            // appear in any order.
            Parallel.ForEach(cells, cell =>
            {

                // The statistics object is shared by the parallel workers, so counting is
                // serialized through this lock.
                lock (agnStats)
                {
                    // Every cell is counted, including those whose tiles hold no objects and so
                    // produce no file.
                    agnStats.CountTile(cell.AutogenTile);
                }
                if (cell.AutogenTile.ContainsObjects())
                {
                    // Only FS2004 uses the older encoder; every other version string goes to
                    // AgnEncoderX.
                    if (fsversion == "FS2004")
                    {
                        if (new AgnEncoder9().Encode(cell.AutogenTile, outputFolder) == false)
                        {
                            // A failed encode only logs, with the tile's LOD; the other cells are
                            // still exported.
                            RaiseEventLogMessage($"Failed to save AGN file {cell.AutogenTile.LOD}", EventLogLevel.Error);
                        }
                    }
                    else
                    {
                        if (new AgnEncoderX().Encode(cell.AutogenTile, outputFolder) == false)
                        {
                            RaiseEventLogMessage($"Failed to save AGN file {cell.AutogenTile.LOD}", EventLogLevel.Error);
                        }
                    }
                    // The counter is incremented even when encoding fails, so it counts attempted
                    // files rather than files written.
                    Interlocked.Increment(ref createdAutogen);
                }
            });
            PrintAGNStats(agnStats);
            RaiseEventLogMessage($"Written {createdAutogen} autogen files", EventLogLevel.Information);
        }

        /// <summary>
        /// Only warns about cells over 6000 buildings or 6000 vegetation objects; export goes ahead
        /// anyway.
        /// </summary>
        private void CheckObjectLimits(List<GridCell> cells)
        {
            int buildingLimitExceeded = 0;
            int vegetationLimitExceeded = 0;

            foreach (GridCell cell in cells)
            {
                // The test is strictly greater than, so a cell with exactly 6000 buildings is not
                // counted while one with 6001 is.
                if (cell.AutogenTile.NumberOfBuildings > 6000)
                {
                    buildingLimitExceeded++;
                }
                // Checked independently of the building test, so one cell over both limits adds
                // one to each counter.
                if (cell.AutogenTile.NumberOfVegetation > 6000)
                {
                    vegetationLimitExceeded++;
                }
            }
            if ( buildingLimitExceeded > 0)
            {
                RaiseEventLogMessage($"{buildingLimitExceeded} cells contain more than 6000 buildings, this can give issues in the sim", EventLogLevel.Warning);
            }
            if ( vegetationLimitExceeded > 0)
            {
                RaiseEventLogMessage($"{vegetationLimitExceeded} cells contain more than 6000 vegetation objects, this can give issues in the sim", EventLogLevel.Warning);
            }
        }
    }
}
