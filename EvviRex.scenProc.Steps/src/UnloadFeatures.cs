/*
 * Two steps that free memory held by grid cells. UnloadFeatures removes the features that match a
 * filter from each cell, and * clears every feature list directly. UnloadXmlObjects clears each
 * cell's scenery. Both visit the cells in parallel, sum their removal counts with Interlocked and
 * log the total.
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
    /// UnloadFeatures
    /// </summary>
    public partial class UnloadFeatures : ProcStep
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UnloadFeatures() :
            base("UnloadFeatures", "Unload the selected features from memory.",
                new int[] { 1 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            this.AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to unload");
        }

        /// <summary>
        /// Process the step
        /// </summary>
        /// <param name="cells">Grid cells</param>
        /// <param name="arguments">Arguments</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[(int)Args.Filter];
            RaiseEventLogMessage(String.Format("Removing features that match {0} ", filter), EventLogLevel.Information);
            int removed = 0;
            int curCell = 0;
            int numCells = cells.Count;
            // One evaluator is created before the loop and shared by all parallel iterations.
            FilterEvaluator filterEvaluator = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);
            
            Parallel.ForEach(cells, cell =>
                {
                    // * is compared as an exact string and clears the list without evaluating the
                    // filter. Any other filter, even one that matches everything, goes through
                    // FilteredFeatures and removes matches one by one.
                    if (filter != "*")
                    {
                        List<BaseFeature> removeFeats = cell.FilteredFeatures(filterEvaluator);

                        foreach (BaseFeature feat in removeFeats)
                        {
                            cell.Features.Remove(feat);
                        }

                        // The matched features are counted whether or not each Remove call found
                        // them.
                        Interlocked.Add(ref removed, removeFeats.Count);
                    }
                    else
                    {
                        // The count is taken before Clear, because the list is empty afterwards.
                        int numFeats = cell.Features.Count;
                        cell.Features.Clear();
                        Interlocked.Add(ref removed, numFeats);
                    }

                    // The fraction is computed in doubles. For example, cell 5 of 20 reports 0.25.
                    RaiseProgressMessage((Convert.ToDouble(curCell) / Convert.ToDouble(numCells)), "Removing features");
                    curCell++;
                });
          
            RaiseEventLogMessage(String.Format("Removed {0} features", removed), EventLogLevel.Information);
        }
    }

    /// <summary>
    /// UnloadXmlObjects
    /// </summary>
    public class UnloadXmlObjects : ProcStep
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UnloadXmlObjects() :
            base("UnloadXMLObjects", "Unload all created XML objects from memory.",
                new int[] { 0 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
        }

        /// <summary>
        /// Process the step
        /// </summary>
        /// <param name="cells">Grid cells</param>
        /// <param name="arguments">Arguments</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // This step takes no arguments and clears the scenery of every cell without filtering.
            RaiseEventLogMessage("Removing XML objects", EventLogLevel.Information);
            int removed = 0;
            int curCell = 0;
            int numCells = cells.Count;

            Parallel.ForEach(cells, cell =>
                {
                    // The count is taken before ClearScenery and adds effects and placements
                    // together, so the total covers both kinds.
                    Interlocked.Add(ref removed, cell.Scenery.EffectList.Count + cell.Scenery.PlacementList.Count);
                    cell.ClearScenery();

                    RaiseProgressMessage((Convert.ToDouble(curCell) / Convert.ToDouble(numCells)), "Removing XML objects");
                    curCell++;
                });

            // The total is logged after every parallel iteration has finished.
            RaiseEventLogMessage(String.Format("Removed {0} XML objects", removed), EventLogLevel.Information);
        }
    }
}
