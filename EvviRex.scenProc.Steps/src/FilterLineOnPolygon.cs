/*
 * Experimental step that deletes line features whose vertices all sit on vertices of one polygon
 * in the same cell. Cells are processed in parallel, and polygons are never changed. The logged
 * counts cover all features in the cells.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.Autogen;
using EvviRex.Geometry;
using EvviRex.Utils;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps
{
    public class FilterLineOnPolygon : ProcStep
    {
        #region Constructors

        public FilterLineOnPolygon() :
            base(
                "FilterLineOnPolygon",
                "Remove duplicate lines that are on top of edges of polygons.",
                new[] { 0 },
                SplitGridRequirement.None,
                ProcStepStatus.Experimental,
                "None")
        {
        }

        #endregion

        #region Methods

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            RaiseEventLogMessage("Filtering out lines that are on polygons...");
            int beforeCount = 0;
            int afterCount = 0;
            FilterEvaluator filterEvalLine = new FilterEvaluator("FTYPE=\"LINE\"");
            FilterEvaluator filterEvalPoly = new FilterEvaluator("FTYPE=\"POLYGON\"");
            Parallel.ForEach(cells, cell =>
            {
                Interlocked.Add(ref beforeCount, cell.Features.Count);
                List<BaseFeature> lines = cell.FilteredFeatures(filterEvalLine);
                List<BaseFeature> polys = cell.FilteredFeatures(filterEvalPoly);
                List<BaseFeature> toRemove = new List<BaseFeature>();
                // A line is queued after its first matching polygon. All of its vertices must fall
                // near one polygon, not be spread across several.
                foreach (BaseFeature line in lines)
                {
                    foreach (var poly in polys)
                    {
                        if (FeaturesMatch(line, poly))
                        {
                            toRemove.Add(line);
                            break;
                        }
                    }
                }

                // Removal happens after scanning, so every line is tested against the same polygon
                // set.
                foreach (BaseFeature line in toRemove)
                {
                    cell.Features.Remove(line);
                }

                Interlocked.Add(ref afterCount, cell.Features.Count);
            });
            RaiseEventLogMessage($"Reduced amount of features from {beforeCount} to {afterCount}");
        }

        /// <summary>
        /// Overlapping bounding boxes serve as a quick precheck, after which every line vertex must
        /// be near a polygon vertex. A line with no vertices passes as soon as the boxes overlap.
        /// </summary>
        private static bool FeaturesMatch(BaseFeature line, BaseFeature poly)
        {
            if (line.GetBoundingBox().Overlaps(poly.GetBoundingBox()))
            {
                for (int i = 0; i < line.NumberOfVertices(-1); i++)
                {
                    if (!VertexOnPolygon(poly, line.GetVertex(i, -1)))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The tolerance is 0.02, twice that of FilterDuplicateLines. Only polygon vertices are
        /// compared, so a line vertex in the middle of a polygon edge fails the test.
        /// </summary>
        private static bool VertexOnPolygon(BaseFeature poly, Vector3D vertex)
        {
            for (int j = 0; j < poly.NumberOfVertices(-1); j++)
            {
                if ((poly.GetVertex(j, -1) - vertex).Length() < 0.02)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

    }
}
