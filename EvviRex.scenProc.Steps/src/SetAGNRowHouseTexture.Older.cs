/*
 * Stores one row house texture name on the AutogenTile of each grid cell that matches the filter,
 * with cells handled in parallel and the matching count logged at the end.
 */
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Utils;

namespace EvviRex.scenProc.Steps
{
    class SetAGNRowHouseTexture : ProcStep
    {
        public SetAGNRowHouseTexture() : base("Set the AGN row house texture for the selected grid cells.", new int[] { 2 }, SplitGridRequirement.After, ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the cells for which the row house texture will be set.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "texture", "The name of the texture without extension.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            //read args
            string filter = arguments[0];
            string rowHouseTex = arguments[1];
            int numTex = 0;

            RaiseEventLogMessage(string.Format("Setting autogen rowhouse texture to {0}", rowHouseTex), Interfaces.EventLogLevel.Minimal);
            System.Threading.Tasks.Parallel.ForEach(cells, cell => 
            {
                // Each cell gets a freshly built FilterEvaluator inside the parallel loop.
                if (new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.GridCell).MatchesFilter(cell))
                {
                    // The counter is shared by all worker threads, hence the interlocked
                    // increment.
                    System.Threading.Interlocked.Increment(ref numTex);
                    // The base name is copied unchanged into every matching cell.
                    cell.AutogenTile.RowHouseTexture = rowHouseTex;
                }
            });

            RaiseEventLogMessage(string.Format("Set autogen texture for {0} cells", numTex), Interfaces.EventLogLevel.Minimal);
        }
    }
}
