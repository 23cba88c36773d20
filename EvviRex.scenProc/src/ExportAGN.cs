/*
 * Writes each cell's autogen tile to AGN files in the given folder, choosing the encoder from the
 * simulator version argument. Process handles cells in parallel: every tile, empty or not, is
 * counted into one shared AutogenStatistics under a lock, while only tiles with objects are
 * encoded and counted as written files. After all cells finish, the per-category totals are
 * logged, skipping categories with no objects, followed by the number of files written.
 */
using System;
using EvviRex.Autogen;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace EvviRex.scenProc
{
    public class ExportAGN : ProcStep
    {
        public override String Name()
        {
            return "EXPORTAGN";
        }

        public override String SampleLine()
        {
            return ("EXPORTAGN|version|folder");
        }

        public override string DescriptionText()
        {
            return "Write the created autogen objects to AGN files. The files" + Environment.NewLine +
                "will be written to the specified folder. The version is either" + Environment.NewLine +
                "FSX, P3D v2 or FS2004. The output for P3D v2 and FSX is the same" + Environment.NewLine +
                "so you can use the AGN files in both versions";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override string DepricatedReplacedBy()
        {
            return string.Empty;
        }

        public override void Clean()
        {
        }

        public override int MinimumAttributes()
        {
            return 2;
        }

        public override int MaximumAttributes()
        {
            return 2;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.After;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                // Index 0 selects the encoder in Process and index 1 is the output folder, which
                // may be quoted.
                case 0: return AttributeType.FSVersion;
                case 1: return AttributeType.Folder;
                default: return AttributeType.None;
            }
        }

        /// <summary>
        /// Logs one line per object category whose count is above zero, so a run with only
        /// buildings logs just the building line; it reads the totals without locking and is called
        /// only after the parallel loop has completed.
        /// </summary>
        private void PrintAGNStats(AutogenStatistics agnStats)
        {
            if (agnStats.NumberOfBuildings > 0)
            {
                this.RaiseEventLogMessage("Created " + agnStats.NumberOfBuildings +
                    " generic buildings objects", EvviRex.Interfaces.EventLogLevel.Medium);
            }

            if (agnStats.NumberOfRectVegetation > 0)
            {
                this.RaiseEventLogMessage("Created " + agnStats.NumberOfRectVegetation +
                    " rectangular vegetation objects", EvviRex.Interfaces.EventLogLevel.Medium);
            }

            if (agnStats.NumberOfPolyVegetation > 0)
            {
                this.RaiseEventLogMessage("Created " + agnStats.NumberOfPolyVegetation +
                    " polygonal vegetation objects", EvviRex.Interfaces.EventLogLevel.Medium);
            }

            if (agnStats.NumberOfPolyBuilding > 0)
            {
                this.RaiseEventLogMessage("Created " + agnStats.NumberOfPolyBuilding +
                    " polygonal building objects", EvviRex.Interfaces.EventLogLevel.Medium);
            }

            if (agnStats.NumberOfLibObject > 0)
            {
                this.RaiseEventLogMessage("Created " + agnStats.NumberOfLibObject +
                    " library objects", EvviRex.Interfaces.EventLogLevel.Medium);
            }

            if (agnStats.NumberOfRowHouse > 0)
            {
                this.RaiseEventLogMessage("Created " + agnStats.NumberOfRowHouse +
                    " row house objects", EvviRex.Interfaces.EventLogLevel.Medium);
            }
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // Copy attribute values to readonly local variables
            var fsversion = arguments[0];
            var outputFolder = StripQuotes(arguments[1]);

            // Inform user
            this.RaiseEventLogMessage(String.Format("Writing AGN files to folder {0}", outputFolder), 
                EvviRex.Interfaces.EventLogLevel.Medium);

            // Initialize shared variables
            var createdAutogen = 0;
            // One statistics object is shared by all parallel iterations, which is why CountTile
            // is called under a lock on it.
            var agnStats = new AutogenStatistics();

            // Write all autogen tiles in parallel
            Parallel.ForEach(cells, (cell) =>
            {
                // Count the number of objects
                lock (agnStats)
                {
                    // Runs for every cell, including cells whose tile has no objects, before the
                    // check below decides whether to write a file.
                    agnStats.CountTile(cell.AutogenTile);
                }

                // Encode the tile if required
                if (cell.AutogenTile.NumberOfObjects > 0)
                {
                    // Create the encoder and perform the export
                    if (fsversion == "FS2004")
                    {
                        // Only the exact string FS2004 selects this encoder; any other version
                        // value, such as FSX or P3D v2, goes to the FSX encoder.
                        var encoder9 = new AGNEncoder9();
                        encoder9.Encode(cell.AutogenTile, outputFolder);
                    }
                    else
                    {
                        // Each iteration creates its own encoder, so no encoder instance is shared
                        // between threads.
                        var encoderX = new AGNEncoderX();
                        encoderX.Encode(cell.AutogenTile, outputFolder);
                    }

                    // Counted atomically because several cells may finish at once; the total is
                    // the number of non-empty tiles written, not the number of objects.
                    Interlocked.Increment(ref createdAutogen);
                }
            } );

            // Print statistics
            this.PrintAGNStats(agnStats);

            // Completed message
            this.RaiseEventLogMessage(String.Format("Written {0} autogen files", createdAutogen),
                EvviRex.Interfaces.EventLogLevel.Medium);
        }


    }
}
