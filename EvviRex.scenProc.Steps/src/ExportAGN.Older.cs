/*
 * Writes each grid cell's autogen tile to an AGN file in the chosen folder. The tiles are encoded
 * in parallel. The version argument picks the encoder: the exact string "FS2004" selects
 * AGNEncoder9, and any other value selects AGNEncoderX. The worker lambdas share two pieces of
 * state: an AutogenStatistics object, updated under a lock, and a written-file counter, updated
 * with Interlocked. Parallel.ForEach returns only after every cell is done. The statistics and
 * counter are therefore final when they are logged after the loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.Autogen;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.ObjectReader;
using EvviRex.ObjectWriter;
using EvviRex.ObjectEditor;
using EvviRex.scenProc.DataModel;
using EvviRex.Coordinates;
using EvviRex.ObjectConverter;
using EvviRex.Utils;
using System.Diagnostics;

namespace EvviRex.scenProc.Steps
{
    public class ExportAGN : ProcStep
    {
        public ExportAGN() :
            base("Export AGN objects to file.", new int[] { 2 }, SplitGridRequirement.After)
        {
            // Definition order fixes the positions Process reads: version is arguments[0] and
            // folder is arguments[1].
            AddArgumentDefinition(StepArgumentType.FSVersion, "version", "FS version to export for.");
            AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to write the AGN files to.");
        }

        /// <summary>
        /// Logs only the object categories whose count is above zero, so a tile set with no row
        /// houses produces no row-house line.
        /// </summary>
        private void PrintAGNStats(AutogenStatistics agnStats)
        {
            if (agnStats.NumberOfBuildings > 0)
            {
                RaiseEventLogMessage("Created " + agnStats.NumberOfBuildings.ToString() + " generic buildings objects", EventLogLevel.Debug);
            }
            if (agnStats.NumberOfRectVegetation > 0) RaiseEventLogMessage("Created " + agnStats.NumberOfRectVegetation.ToString() + " rectangular vegetation objects", EventLogLevel.Debug);
            if (agnStats.NumberOfPolyVegetation > 0) RaiseEventLogMessage("Created " + agnStats.NumberOfPolyVegetation.ToString() + " polygonal vegetation objects", EventLogLevel.Debug);
            if (agnStats.NumberOfPolyBuilding > 0) RaiseEventLogMessage("Created " + agnStats.NumberOfPolyBuilding.ToString() + " polygonal building objects", EventLogLevel.Debug);
            if (agnStats.NumberOfLibObject > 0) RaiseEventLogMessage("Created " + agnStats.NumberOfLibObject.ToString() + " library objects", EventLogLevel.Debug);
            if (agnStats.NumberOfRowHouse > 0) RaiseEventLogMessage("Created " + agnStats.NumberOfRowHouse.ToString() + " row house objects", EventLogLevel.Debug);
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // set arguments
            string fsversion = arguments[0];
            string outputFolder = StripQuotes(arguments[1]);

            RaiseEventLogMessage(String.Format("Writing AGN files to folder {0}", outputFolder), EventLogLevel.Debug);
            // Returns before any cell is processed, so a folder without write access produces no
            // files and no statistics output.
            if (!FolderCanWrite.HasWriteAccessToFolder(outputFolder))
            {
                RaiseEventLogMessage(String.Format("No permission to write to folder {0}", outputFolder), EventLogLevel.Error);
                return;
            }

            // Write agn files
            int createdAutogen = 0;
            AutogenStatistics agnStats = new AutogenStatistics();
            var cellsResult = Parallel.ForEach(cells, (cell) =>
            {
                // CountTile updates the one statistics object shared by all parallel workers, so
                // the lock keeps concurrent tiles from interleaving their updates.
                lock (agnStats)
                {
                    agnStats.CountTile(cell.AutogenTile);
                }
                // Tiles with no objects are counted in the statistics but produce no file and do
                // not raise createdAutogen.
                if (cell.AutogenTile.NumberOfObjects > 0)
                {
                    if (fsversion == "FS2004")
                    {
                        var encoder = new AGNEncoder9();
                        if (!encoder.Encode(cell.AutogenTile, outputFolder))
                        {
                            // The tile's LOD is logged to identify which tile failed; processing
                            // of the other cells continues.
                            RaiseEventLogMessage(String.Format("Failed to save AGN file {0}", cell.AutogenTile.LOD), EventLogLevel.Error);
                        }
                    }
                    else
                    {
                        var encoder = new AGNEncoderX();
                        if (!encoder.Encode(cell.AutogenTile, outputFolder))
                        {
                            RaiseEventLogMessage(String.Format("Failed to save AGN file {0}", cell.AutogenTile.LOD), EventLogLevel.Error);
                        }
                    }
                    // Runs whether or not Encode succeeded, so the final count is the number of
                    // non-empty tiles attempted, not files confirmed written.
                    Interlocked.Increment(ref createdAutogen);
                }
            }
            );
            PrintAGNStats(agnStats);

            RaiseEventLogMessage(String.Format("Written {0} autogen files", createdAutogen), EventLogLevel.Debug);
        }

    }
}
