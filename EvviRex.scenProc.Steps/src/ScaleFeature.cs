/*
 * Scales polygon features that match a filter by a numeric factor, working through the grid cells
 * in parallel. Process narrows the first argument to polygons, parses the second as the factor,
 * and shares one evaluator across all cells. A shared counter totals the scaled features for the
 * closing log message, and progress is reported once per cell.
 */
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Scale the selected features.
    /// </summary>
    public class ScaleFeature : ProcStep
    {
        public ScaleFeature() : base("ScaleFeature", "Scale the selected features.", new int[] { 2 },
            SplitGridRequirement.None, ProcStepStatus.Normal) 
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to scale.");
            AddArgumentDefinition(StepArgumentType.Number, "scaleFactor", "Scale factor.");
        }

        /// <summary>
        /// Only polygons are selected, so the cast below never meets another feature type.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON");
            double factor = Converter.ToDouble(arguments[1]);

            RaiseEventLogMessage($"Scaling features that match {filter} with factor {factor}", EventLogLevel.Information);
            int scaled = 0;

            int curCell = 0;
            int numCells = cells.Count;
            FilterEvaluator filterEval = new(filter, FilterEvaluator.FilterObjectType.Feature);

            Parallel.ForEach(cells, cell =>
            {
                foreach (BaseFeature feat in cell.FilteredFeatures(filterEval))
                {
                    (feat as PolygonFeature).Scale(factor);
                    // Interlocked is needed because several cells run at once and all update this
                    // one shared total.
                    Interlocked.Increment(ref scaled);
                }

                // curCell is incremented without Interlocked, so reported progress can be out of
                // order.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Scaling features");
                // Because this follows the progress report, four cells report at most 0, 0.25, 0.5
                // and 0.75, never 1.0.
                curCell++;
            });

            RaiseEventLogMessage($"Scaled {scaled} features", EventLogLevel.Information);
        }
    }
}
