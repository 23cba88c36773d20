/*
 * Replaces matching line features with copies shifted sideways by a set distance. Process
 * restricts the filter to LINE features and then walks the cells in parallel. For each matched
 * line it adds an offset line carrying the original's attributes. With PARALLELREVERSE it also
 * adds a second line, offset by the negative distance and reversed in direction. After each cell's
 * matches are processed, the original lines are removed from that cell.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    public class OffsetLine : ProcStep
    {
        public OffsetLine() : base("OffsetLine",
            "Replace a line feature by an offset line.",
            new int[] { 2, 3 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to offset.");
            AddArgumentDefinition(StepArgumentType.Number, "distance", "Distance in meters to offset with.");
            AddArgumentDefinition(StepArgumentType.OffsetLineOptions, "options",
                "Optional options, PARALLELREVERSE to create a parallel offset line in the reverse direction.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filterStr = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "LINE");
            double distance = Converter.ToDouble(arguments[1]);
            bool addReverse = false;
            // The options argument is optional and read with a substring test for PARALLELREVERSE.
            if (arguments.Length > 2)
            {
                addReverse = arguments[2].Contains("PARALLELREVERSE");
            }

            int count = 0;

            int numCell = cells.Count;
            int curCell = 0;

            RaiseEventLogMessage(string.Format("Creating offset lines with distance {0} for filter {1}...",
                distance, filterStr));

            var filterEval = new FilterEvaluator(filterStr,
                FilterEvaluator.FilterObjectType.Feature);

            Parallel.ForEach(cells, cell =>
            {
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCell),
                    "Offsetting lines");
                // count is raised with Interlocked below because it is shared by all parallel
                // iterations.
                curCell++;

                // Get all features in the cell that match the filter.
                List<BaseFeature> matchingFeatures = cell.FilteredFeatures(filterEval);

                // Iterate over all features and convert matching LINE features to offset lines
                foreach (var feature in matchingFeatures)
                {
                    var line = feature as LineFeature;
                    var offsetLine = line.GetOffsetLine(distance);

                    // Copy attributes from the original line to the new offset line
                    feature.CopyAttributesTo(offsetLine);

                    // Add the offset line to the cell
                    cell.Features.Add(offsetLine);

                    // With distance 5, one line lies at +5 running the original way and another at
                    // -5 running the opposite way. The second line gets its own copy of the
                    // attributes.
                    if (addReverse)
                    {
                        var offsetReverse = line.GetOffsetLine(-distance);
                        offsetReverse.Reverse();
                        feature.CopyAttributesTo(offsetReverse);
                        cell.Features.Add(offsetReverse);
                    }

                    // The count is per original line. Ten lines with PARALLELREVERSE produce
                    // twenty new lines, but the log reports 10.
                    Interlocked.Increment(ref count);
                }

                // Remove the original line features, they are replaced
                foreach (var feature in matchingFeatures)
                {
                    // Remove the original line from the cell
                    cell.Features.Remove(feature);
                }
            });

            RaiseEventLogMessage(string.Format("Made offset for {0} lines", count));
        }
    }
}
