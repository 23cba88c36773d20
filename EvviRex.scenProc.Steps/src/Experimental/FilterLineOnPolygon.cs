/*
 * Removes each line feature whose vertices all coincide with vertices of some polygon in the same
 * cell. Cells are handled in parallel. In each cell, lines and polygons are filtered out
 * separately, and every line is tested against the polygons until one matches. The matched lines
 * are removed from the cell afterwards, and feature counts before and after are totalled with
 * interlocked adds for the log.
 */
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps.Experimental
{
    /// <summary>
    /// Filters lines that exist on top of polygons.
    /// </summary>
    public class FilterLineOnPolygon : ProcStep
    {
        public FilterLineOnPolygon()
            : base("FilterLineOnPolygon",
                  "Remove duplicate lines that are on top of edges of polygons.",
                  [0], SplitGridRequirement.None, ProcStepStatus.Experimental)
        {
        }

        /// <summary>
        /// Find lines that have the same points as the polygon.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            RaiseEventLogMessage("Filtering out lines that are on polygons...", Interfaces.Events.EventLogLevel.Information);

            int beforeCount = 0;
            int afterCount = 0;
            var filterEvalLine = new FilterEvaluator("FTYPE=\"LINE\"", FilterEvaluator.FilterObjectType.Feature);
            var filterEvalPoly = new FilterEvaluator("FTYPE=\"POLYGON\"", FilterEvaluator.FilterObjectType.Feature);
            Parallel.ForEach(cells, (cell) =>
            {
                Interlocked.Add(ref beforeCount, cell.Features.Count);
                List<BaseFeature> lines = cell.FilteredFeatures(filterEvalLine);
                List<BaseFeature> polygons = cell.FilteredFeatures(filterEvalPoly);
                var linesOnPolygons = new List<BaseFeature>();
                
                // A line is recorded at most once, because the break stops testing further
                // polygons after the first match.
                foreach (BaseFeature line in lines)
                {                   
                    foreach (BaseFeature polygon in polygons)
                    {
                        if (FeaturesMatch(line, polygon))
                        {
                            linesOnPolygons.Add(line);
                            break;
                        }
                    }                    
                }

                // Clean up
                foreach (var line in linesOnPolygons)
                {
                    // Removal happens after the scan, so cell.Features does not change while the
                    // comparisons run.
                    cell.Features.Remove(line);
                }
                Interlocked.Add(ref afterCount, cell.Features.Count);


            });

            RaiseEventLogMessage($"Reduced amount of features from {beforeCount} to {afterCount}", Interfaces.Events.EventLogLevel.Information);
        }

        private static bool FeaturesMatch(BaseFeature line, BaseFeature poly)
        {
            // Disjoint bounding boxes rule a polygon out without comparing vertices.
            if (line.GetBoundingBox().Overlaps(poly.GetBoundingBox()))
            {
                var linenr = line.NumberOfVertices();
                for (int i = 0; i < linenr; i++)
                {
                    // Only vertex positions are compared, not edges. A two-vertex line whose ends
                    // sit on two polygon corners matches even if it crosses the polygon's
                    // interior.
                    if (!VertexOnPolygon(poly, line.GetVertex(i)))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        private static bool VertexOnPolygon(BaseFeature poly, Geometry.Vector3D vertex)
        {
            var polyNr = poly.NumberOfVertices();
            for (int i = 0; i < polyNr; i++)
            {
                // The tolerance is 0.02, twice the 0.01 used for line-to-line matching in
                // FilterDuplicateLines.
                if ((poly.GetVertex(i) - vertex).Length() < 0.02)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
