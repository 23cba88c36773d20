/*
 * Removes each line feature whose vertices all coincide with vertices of another line in the same
 * cell. Cells are processed in parallel. Within a cell, lines are compared pairwise, and the
 * matches are collected first and removed from the cell's feature list afterwards. Feature counts
 * before and after are summed across cells with interlocked adds for the final log message.
 */
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps.Experimental
{
    /// <summary>
    /// Filters duplicate lines
    /// </summary>
    public class FilterDuplicateLines : ProcStep
    {
        public FilterDuplicateLines()
            : base("FilterDuplicateLines", 
                  "Remove duplicate lines that are on top of other lines.",
                  [0], SplitGridRequirement.None, ProcStepStatus.Experimental)
        {
        }
        
        /// <summary>
        /// Entry point for Process function.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            RaiseEventLogMessage("Filtering duplicate lines...", Interfaces.Events.EventLogLevel.Information);

            int beforeCount = 0;
            int afterCount = 0;
            var filterEvalLine = new FilterEvaluator("FTYPE=\"LINE\"", FilterEvaluator.FilterObjectType.Feature);
            Parallel.ForEach(cells, (cell) =>
            {
                // Cells run on several threads, so the shared totals are updated with Interlocked
                // rather than +=.
                Interlocked.Add(ref beforeCount, cell.Features.Count);
                List<BaseFeature> lines = cell.FilteredFeatures(filterEvalLine);

                // Iterate in reverse order so we can safely remove items from the list
                var linesOnOtherLine = new List<BaseFeature>();
                // A matched line is also removed from lines, which takes it out of later
                // comparisons. For identical lines A at index 0 and B at index 1, B is removed
                // when i is 1; A then finds no partner and stays.
                for (int i = lines.Count - 1; i >= 0; i--)
                {
                    var l1 = lines[i];
                    for (int k = 0; k < lines.Count; k++)
                    {
                        if (i != k && FeaturesMatch(l1, lines[k]))
                        {
                            linesOnOtherLine.Add(l1);
                            lines.RemoveAt(i);
                            break;
                        }
                    }
                }

                foreach (var line in linesOnOtherLine)
                {
                    cell.Features.Remove(line);
                }
                Interlocked.Add(ref afterCount, cell.Features.Count);

            });

            RaiseEventLogMessage($"Reduced amount of features from {beforeCount} to {afterCount}", Interfaces.Events.EventLogLevel.Information);

        }
        
        private static bool FeaturesMatch(BaseFeature line1, BaseFeature line2)
        {
            // The bounding box test rejects distant lines cheaply before the vertex-by-vertex
            // check.
            if (line1.GetBoundingBox().Overlaps(line2.GetBoundingBox()))
            {
                var line1nr = line1.NumberOfVertices();
                for (int i = 0; i < line1nr; i++)
                {
                    // The test runs one way only: line1 matches if each of its vertices is near
                    // some vertex of line2. A short line lying on vertices of a longer one is
                    // removed, while the longer one is kept.
                    if (!VertexOnLine(line2, line1.GetVertex(i)))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        private static bool VertexOnLine(BaseFeature line, Geometry.Vector3D vertex)
        {
            var line2nr = line.NumberOfVertices();
            for (int i = 0; i < line2nr; i++)
            {
                // Two vertices count as the same when they are closer than 0.01 in the feature's
                // coordinate units.
                if ((line.GetVertex(i) - vertex).Length() < 0.01)
                {
                    return true;
                }
            }
            return false;
        }
    }

}
