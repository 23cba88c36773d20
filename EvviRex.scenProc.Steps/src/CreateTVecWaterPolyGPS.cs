/*
 * Restricts the user filter to polygon features without a TVECTYPE attribute, then copies each
 * match in every grid cell, tags the copy as a GPS water terrain vector with a fresh braced Uuid
 * and appends it to the same cell. Cells run in parallel, and the added-feature count is shared
 * across them.
 */
namespace EvviRex.scenProc.Steps
{
    using EvviRex.scenProc.DataModel;
    using EvviRex.scenProc.Steps.Arguments;
    using Emgu.CV;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Class CreateTVecWaterPolyGPS
    /// </summary>
    public class CreateTVecWaterPolyGps : ProcStep
    {
        public CreateTVecWaterPolyGps()
            : base("CreateTVecWaterPolyGPS",
                   "Create water GPS terrain vector polygons from the selected features.",
                   new[] { 1 },
                   SplitGridRequirement.None,
                   ProcStepStatus.Normal, "None"
            )
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create terrain vectors from.");
        }


        /// <summary>
        /// Processes the specified cells.
        /// </summary>
        /// <param name="cells">The cells.</param>
        /// <param name="arguments">The arguments.</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // The extra condition stops features that already carry a terrain vector type,
            // including copies made by earlier steps, from being selected and copied again.
            string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON", "NOT TVECTYPE=\"*\""); ;
            RaiseEventLogMessage($"Creating terrain vector GPS water polygons to features {filter}");
            int count = 0;
            int curCell = 0;
            int numCells = cells.Count;

            FilterEvaluator filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);

            Parallel.ForEach(cells, (cell) =>
            {
                List<BaseFeature> feats = cell.FilteredFeatures(filterEval);
                // Copies are gathered here and added after the loop, so the cell's feature list is
                // not modified while its filtered features are being walked.
                List<BaseFeature> newFeats = new List<BaseFeature>();

                foreach (BaseFeature feat in feats)
                {
                    BaseFeature newfeat = feat.Copy(false);
                    newFeats.Add(newfeat);
                    newfeat.AddAttribute("TVECTYPE", VectorType.WATERPOLYGPS.ToString());
                    newfeat.AddAttribute("Uuid", $"{{{Guid.NewGuid()}}}");

                    // Several cells run at once and update this one counter, so the increment is
                    // atomic.
                    Interlocked.Increment(ref count);
                }

                cell.Features.AddRange(newFeats);
                // The fraction uses the cell counter before it is incremented, so with 4 cells the
                // first report is 0 of 4, or 0.0.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating terrain vector GPS water polygon");
                curCell++;
            });
            RaiseEventLogMessage($"Added {count} terrain vector GPS water polygons");
        }
    }
}
