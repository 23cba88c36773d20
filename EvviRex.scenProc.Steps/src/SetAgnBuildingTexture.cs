/*
 * Sets the generic building texture name on the autogen tile of each grid cell that matches a cell
 * filter. The cells are tested in parallel, and each match is counted with Interlocked for the
 * final log message. The texture argument is stored exactly as given.
 */
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Set the generic building texture in the selected grid cells.
    /// </summary>
    internal class SetAgnBuildingTexture : ProcStep
    {
        public SetAgnBuildingTexture() : base("SetAGNBuildingTexture", "Set the AGN building texture for the selected grid cells.", new int[] { 2 },
                                             SplitGridRequirement.After, ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the cells for which the building texture will be set.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "texture", "The name of the texture without extension.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            string buildingTex = arguments[1];

            int numTex = 0;
            RaiseEventLogMessage($"Setting autogen building texture to {buildingTex}", EventLogLevel.Information);
            Parallel.ForEach(cells, cell =>
            {
                // An evaluator is built per cell, so no instance is shared between parallel
                // iterations.
                if (new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Cell).MatchesFilter(cell) == true)
                {
                    Interlocked.Increment(ref numTex);
                    // Cells that do not match keep whatever texture they already had.
                    cell.AutogenTile.GenericBuildingTexture = buildingTex;
                }
            });

            RaiseEventLogMessage($"Set autogen texture for {numTex} cells", EventLogLevel.Information);
        }
    }
}
