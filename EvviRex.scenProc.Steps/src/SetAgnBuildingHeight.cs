/*
 * Applies a fixed building-height distribution to the autogen tile of every grid cell that matches
 * a cell filter. The four semicolon-separated values are parsed in each matching cell and assigned
 * to the tile's four floor-category percentages. Cells are checked in parallel, and the matches
 * are counted with Interlocked for the closing log message.
 */
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Set the height distribution of buildings in the selected grid cells.
    /// </summary>
    internal class SetAgnBuildingHeight : ProcStep
    {
        public SetAgnBuildingHeight()  : base("SetAGNBuildingHeight", "Set the AGN building height for the selected grid cells.", new int[] { 2 },
                                            SplitGridRequirement.After, ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the cells for which the building height will be set.");
            AddArgumentDefinition(StepArgumentType.Number4, "heights", "The height distribution for each of the 4 height categories (values between 0.0 and 1.0). The height categories are 1-2 floors, 3-5 floors, 6-9 floors and 10-12 floors.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            string buildingHeight = arguments[1];
            // The split is expected to give four parts. With fewer, indexing fails, but only once
            // some cell matches the filter.
            string[] buildingSettings = buildingHeight.Split(';');

            int numCell = 0;
            RaiseEventLogMessage("Setting autogen building height...", EventLogLevel.Information);
            Parallel.ForEach(cells, cell =>
            {
                // A new evaluator is built in every iteration, so no evaluator instance is shared
                // between the parallel iterations.
                if (new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Cell).MatchesFilter(cell))
                {
                    Interlocked.Increment(ref numCell);
                    // The values are assigned in the order given, first part first, to the four
                    // categories listed in the argument description.
                    cell.AutogenTile.Percentage12Floor = Converter.ToDouble(buildingSettings[0]);
                    cell.AutogenTile.Percentage35Floor = Converter.ToDouble(buildingSettings[1]);
                    cell.AutogenTile.Percentage68Floor = Converter.ToDouble(buildingSettings[2]);
                    cell.AutogenTile.Percentage912Floor = Converter.ToDouble(buildingSettings[3]);
                }
            });

            RaiseEventLogMessage($"Set autogen building height for {numCell} cells", EventLogLevel.Information);
        }
    }
}
