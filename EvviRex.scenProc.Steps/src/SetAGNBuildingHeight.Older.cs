/*
 * Copies four building height percentages onto the AutogenTile of each grid cell that matches the
 * filter, handling the cells in parallel and logging how many matched.
 */
using System;
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Utils;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    class SetAGNBuildingHeight : ProcStep
    {
        public SetAGNBuildingHeight() : base("Set the AGN building height for the selected grid cells.", new int[] { 2 }, SplitGridRequirement.After, ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the cells for which the building height will be set.");
            AddArgumentDefinition(StepArgumentType.Number4, "heights", "The height distribution for each of the 4 height categories (values between 0.0 and 1.0). The height categories are 1-2 floors, 3-5 floors, 6-9 floors and 10-12 floors.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            //read args
            string filter = arguments[0];
            string buildingHeightPercent = arguments[1];
            // The heights argument must split into at least four parts, applied in order to
            // Percentage12Floor, Percentage35Floor, Percentage68Floor and Percentage912Floor; any
            // extra parts are ignored.
            string[] buildingSettings = buildingHeightPercent.Split(new char[] { ';' });
            int numCell = 0;

            RaiseEventLogMessage("Setting autogen building height...", Interfaces.EventLogLevel.Minimal);
            // Each iteration builds its own FilterEvaluator, and numCell is shared by all threads,
            // so it is raised with Interlocked.Increment.
            System.Threading.Tasks.Parallel.ForEach(cells, cell => 
            {
                if (new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.GridCell).MatchesFilter(cell))
                {
                    System.Threading.Interlocked.Increment(ref numCell);
                    // The values are parsed again for each matching cell, so a malformed number
                    // only fails once some cell matches.
                    cell.AutogenTile.Percentage12Floor = Converter.ToDouble(buildingSettings[0]);
                    cell.AutogenTile.Percentage35Floor = Converter.ToDouble(buildingSettings[1]);
                    cell.AutogenTile.Percentage68Floor = Converter.ToDouble(buildingSettings[2]);
                    cell.AutogenTile.Percentage912Floor = Converter.ToDouble(buildingSettings[3]);
                }
            });

            RaiseEventLogMessage(string.Format("Set autogen building height for {0} cells", numCell), Interfaces.EventLogLevel.Minimal);
        }
    }
}
