/*
 * Replaces each feature that matches a feature filter with the features its Simplify call returns
 * for a given tolerance. Process builds one FilterEvaluator for the whole run. Then, for each cell
 * in parallel, it collects the matches, builds all replacements, removes the originals and appends
 * the replacements. Finally it logs how many originals were processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Interfaces.Events;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// SimplifyFeature
    /// </summary>
    public partial class SimplifyFeature : ProcStep
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SimplifyFeature() :
            base("SimplifyFeature", "Simplify the selected features.",
                new int[] { 2 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            this.AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to simplify.");
            this.AddArgumentDefinition(StepArgumentType.Number, "tolerance", "Tolerance factor.");
        }

        /// <summary>
        /// Proces the step
        /// </summary>
        /// <param name="cells">Grid cells</param>
        /// <param name="arguments">Arguments</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[(int)Args.Filter];
            // The tolerance is parsed once and passed unchanged to every Simplify call.
            double tolerance = Converter.ToDouble(arguments[(int)Args.Tolerance], 0.0, true);
            RaiseEventLogMessage(String.Format("Simplifying features that match {0} with tolerance {1}", filter, tolerance), EventLogLevel.Information);
            int simplified = 0;
            int curCell = 0;
            int numCells = cells.Count;
            // This step creates one evaluator before the loop and shares it across all parallel
            // iterations, unlike the cell-filter steps.
            FilterEvaluator filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);

            Parallel.ForEach(cells, cell =>
                {
                    List<BaseFeature> removeFeats = cell.FilteredFeatures(filterEval);
                    List<BaseFeature> newFeats = new List<BaseFeature>();


                    // All replacements are built before any original is removed. AddRange takes
                    // the whole sequence that Simplify returns for each feature.
                    foreach (BaseFeature feat in removeFeats)
                    {
                        newFeats.AddRange(feat.Simplify(tolerance));
                    }

                    foreach (BaseFeature feat in removeFeats)
                    {
                        cell.Features.Remove(feat);
                    }

                    // Replacements are appended at the end of the list, so they do not take the
                    // originals' positions.
                    cell.Features.AddRange(newFeats);

                    // The total counts originals removed, not the features produced to replace
                    // them.
                    Interlocked.Add(ref simplified, removeFeats.Count);
                    // Progress is curCell divided by numCells as doubles, which avoids integer
                    // division returning 0. For example, cell 3 of 12 reports 0.25.
                    RaiseProgressMessage((Convert.ToDouble(curCell) / Convert.ToDouble(numCells)), "Simplifying features");
                    curCell++;
                });

            RaiseEventLogMessage(String.Format("Simplified {0} features", simplified), EventLogLevel.Information);
        }
    }
}
