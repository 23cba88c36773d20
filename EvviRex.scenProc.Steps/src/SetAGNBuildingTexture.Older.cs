/*
 * Stores one generic building texture name on the AutogenTile of each grid cell matching the
 * filter, processing cells in parallel and logging the number of cells changed.
 */
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Utils;

namespace EvviRex.scenProc.Steps
{
    class SetAGNBuildingTexture : ProcStep
    {
        public SetAGNBuildingTexture() : base("Set the AGN building texture for the selected grid cells.", new int[] { 2 }, SplitGridRequirement.After, ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the cells for which the building texture will be set.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "texture", "The name of the texture without extension.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            //read args
            string filter = arguments[0];
            string buildingTex = arguments[1];
            int numTex = 0;

            RaiseEventLogMessage(string.Format("Setting autogen building texture to {0}", buildingTex), Interfaces.EventLogLevel.Minimal);
            System.Threading.Tasks.Parallel.ForEach(cells, cell => 
            {
                // A new FilterEvaluator is built for each cell inside the parallel loop.
                if (new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.GridCell).MatchesFilter(cell))
                {
                    // numTex is shared by all threads, so Interlocked.Increment keeps the logged
                    // count exact.
                    System.Threading.Interlocked.Increment(ref numTex);
                    // Every matching cell gets the same name, stored without its extension,
                    // exactly as the argument gives it.
                    cell.AutogenTile.GenericBuildingTexture = buildingTex;
                }
            });

            RaiseEventLogMessage(string.Format("Set autogen texture for {0} cells", numTex), Interfaces.EventLogLevel.Minimal);
        }
    }
}
