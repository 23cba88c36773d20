/*
 * Assigns one texture name to the autogen tile of each grid cell that matches a cell filter, and
 * counts how many cells were changed. Process reads the filter and texture from the argument
 * array, logs the start, visits the cells in parallel and logs the final count. Only
 * RowHouseTexture on matching cells is written.
 */
using System;
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Interfaces.Events;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Forms;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// SetAGNRowHouseTexture
    /// </summary>
    partial class SetAgnRowHouseTexture : ProcStep
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SetAgnRowHouseTexture() :
            base("SetAGNRowHouseTexture", "Set the AGN row house texture for the selected grid cells.",
                new int[] { 2 }, SplitGridRequirement.After, ProcStepStatus.Normal, "None")
        {
            this.AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the cells for which the row house texture will be set.");
            // The texture is a base filename without extension, and Process stores it on the tile
            // exactly as given.
            this.AddArgumentDefinition(StepArgumentType.BaseFilename, "texture", "The name of the texture without extension.");
        }

        /// <summary>
        /// Process the step
        /// </summary>
        /// <param name="cells">Grid cells</param>
        /// <param name="arguments">Arguments</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[(int)Args.Filter];
            string rowHouseTex = arguments[(int)Args.RowHouseTexture];
            int numTex = 0;

            RaiseEventLogMessage(String.Format("Setting autogen rowhouse texture to {0}", rowHouseTex), EventLogLevel.Information);

            // Each iteration builds its own FilterEvaluator, so parallel iterations share no
            // evaluator instance.
            Parallel.ForEach(cells, cell =>
                {
                    FilterEvaluator filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Cell);

                    if (filterEval.MatchesFilter(cell))
                    {
                        // Several threads can increment the counter at the same moment, and
                        // Interlocked keeps it exact where a plain ++ could lose updates.
                        Interlocked.Increment(ref numTex);
                        cell.AutogenTile.RowHouseTexture = rowHouseTex;
                    }
                });

            // numTex is read after Parallel.ForEach has returned, when every iteration has
            // finished, so the logged count covers all matching cells.
            RaiseEventLogMessage(String.Format("Set autogen texture for {0} cells", numTex), EventLogLevel.Information);
        }
    }
}
