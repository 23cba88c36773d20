/*
 * Copies a named attribute from polygon features onto the features that lie inside them, one cell
 * at a time, with cells processed in parallel. Both filters are evaluated per cell, so a feature
 * only picks up an attribute from a polygon in the same cell. The log reports how many features
 * received the attribute.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps
{
    class CopyAttributeIfInside : ProcStep
    {
        #region Constructors

        /// <summary>
        /// The array {3} matches the three argument definitions added below. The step is marked
        /// ToBeDeprecated, with AddAttributeIfInside as its replacement.
        /// </summary>
        public CopyAttributeIfInside() :
            base(
                "CopyAttributeIfInside",
                "Copy the attribute to a feature when it is inside a polygon feature.",
                new[] { 3 },
                SplitGridRequirement.None,
                ProcStepStatus.ToBeDeprecated,
                "AddAttributeIfInside")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to copy the attribute to.");
            AddArgumentDefinition(StepArgumentType.Filter, "filterPolygons", "Filter to select the polygons that the feature should be inside and where the attribute will be copied from.");
            AddArgumentDefinition(StepArgumentType.String, "category", "Name for the category to copy.");
        }

        #endregion

        #region Methods

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filterSource = arguments[0];
            // The polygon filter is narrowed to POLYGON features because each match is cast to
            // PolygonFeature for the inside test.
            string filterPolygon = FilterEvaluator.LimitFilterToFeatureType(arguments[1], "POLYGON");
            string name = arguments[2];
            RaiseEventLogMessage($"Copying attribute {name} to features {filterSource} that are inside {filterPolygon}");
            int count = 0;
            int curCell = 0;
            int numCells = cells.Count;
            FilterEvaluator filterEvalFeature = new FilterEvaluator(filterSource);
            FilterEvaluator filterEvalPoly = new FilterEvaluator(filterPolygon);
            // Cells run concurrently, so the shared copy count is raised with Interlocked.
            Parallel.ForEach(cells, cell =>
            {
                List<BaseFeature> sources = cell.FilteredFeatures(filterEvalFeature);
                List<BaseFeature> polys = cell.FilteredFeatures(filterEvalPoly);
                foreach (var source in sources)
                {
                    foreach (BaseFeature poly in polys)
                    {
                        // "Inside" means the centre of the source's bounding box lies in the
                        // polygon. A line whose box centre falls inside counts even if its ends
                        // lie outside.
                        if ((poly as PolygonFeature).IsInside(source.GetBoundingBox().Center))
                        {
                            // Only the first containing polygon is used. If it lacks the
                            // attribute, the search stops. With P1 (no attribute) listed before P2
                            // (has it), nothing is copied.
                            if (!poly.HasAttribute(name))
                            {
                                break;
                            }
                            source.AddAttribute(name, poly.GetAttribute(name));
                            Interlocked.Increment(ref count);
                            break;
                        }
                    }
                }
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Copying attribute");
                curCell++;
            });
            RaiseEventLogMessage($"Copied attribute to {count} features");
        }

        #endregion

    }
}
