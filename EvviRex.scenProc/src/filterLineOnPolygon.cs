/*
 * Removes line features whose every vertex lies within 0.02 of some vertex of a polygon in the
 * same cell. Cells are processed in parallel. Each iteration changes only its own cell's list,
 * while the shared before and after totals are summed with Interlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.ObjectModel3D;
using EvviRex.Interfaces;
using System.Threading.Tasks;
using System.Threading;

namespace EvviRex.scenProc
{
    public class FilterLineOnPolygon : ProcStep
    {
        public override string Name()
        {
            return "FILTERLINEONPOLYGON";
        }

        public override string SampleLine()
        {
            return "FILTERLINEONPOLYGON";
        }

        public override string DescriptionText()
        {
            return "Remove all line features that match exactly with the edge of a polygon";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Experimental;
        }

        public override string DepricatedReplacedBy()
        {
            return string.Empty;
        }

        public override void Clean()
        {
        }

        public override int MinimumAttributes()
        {
            return 0;
        }

        public override int MaximumAttributes()
        {
            return 0;
        }

        public override ProcStep.SplitGridRequirement GetSplitGridRequirement()
        {
            return ProcStep.SplitGridRequirement.None;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            return AttributeType.None;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            int beforeCount = 0;
            int afterCount = 0;
            RaiseEventLogMessage("Filtering out lines that are on polygons...", EventLogLevel.Message);
            
            // Only the two counters are shared across threads. Each cell's Features list is
            // touched only by its own iteration.
            Parallel.ForEach(cells, cell =>
            {
                Interlocked.Add(ref beforeCount, cell.Features.Count);

                // FilteredFeatures returns new lists. Because of that, removing lines from
                // cell.Features afterwards does not disturb the loops below.
                List<BaseFeature> lineFeats = cell.FilteredFeatures("FTYPE=LINE");
                List<BaseFeature> polyFeats = cell.FilteredFeatures("FTYPE=POLYGON");
                List<BaseFeature> removeList = new List<BaseFeature>();

                foreach (BaseFeature line in lineFeats)
                {
                    foreach (BaseFeature poly in polyFeats)
                    {
                        if (FeaturesMatch(line, poly))
                        {
                            removeList.Add(line);
                            // The loop stops at the first matching polygon, so each line enters
                            // removeList once.
                            break;
                        }
                    }
                }

                foreach (BaseFeature line in removeList)
                {
                    // List.Remove removes the first occurrence of the line, found by linear
                    // search.
                    cell.Features.Remove(line);
                }

                Interlocked.Add(ref afterCount, cell.Features.Count);
            });

            RaiseEventLogMessage(string.Format("Reduced amount of features from {0} to {1}",
                beforeCount, afterCount),
                EventLogLevel.Message);
        }

        /// <summary>
        /// Box overlap is a cheap pre-check. The actual test compares the line's vertices only with
        /// the polygon's vertices, not with its edges, so a line vertex lying in the middle of a
        /// polygon edge does not match. A line with no vertices matches any polygon whose box
        /// overlaps it.
        /// </summary>
        static bool FeaturesMatch(BaseFeature line, BaseFeature poly)
        {
            if (line.GetBoundingBox().Overlaps(poly.GetBoundingBox()))
            {
                for (int i = 0; i < line.NumberOfVertices(); i++)
                {
                    if (!VertexOnPolygon(poly, line.GetVertex(i)))
                        return false;
                }

                return true;
            }

            return false;
        }

        static bool VertexOnPolygon(BaseFeature poly, Vector3d vertex)
        {
            for (int i = 0; i < poly.NumberOfVertices(); i++)
            {
                // The distance is in the features' coordinate units, and the comparison is strict.
                if ((poly.GetVertex(i) - vertex).Length() < 0.02)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
