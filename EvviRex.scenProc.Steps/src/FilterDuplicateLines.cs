/*
 * Experimental step that removes line features whose vertices all coincide with vertices of
 * another line in the same cell, keeping one copy of each duplicate set. Cells are processed in
 * parallel. The logged before and after totals count all features in the cells, not only lines.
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
    public class FilterDuplicateLines : ProcStep
    {
        #region Constructors

        public FilterDuplicateLines() :
            base(
                "FilterDuplicateLines",
                "Remove duplicate lines that are on top of other lines.",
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
            RaiseEventLogMessage("Filtering duplicate lines...");
            int beforeCount = 0;
            int afterCount = 0;
            FilterEvaluator filterEvalLine = new FilterEvaluator("FTYPE=\"LINE\"");
            Parallel.ForEach(cells, cell =>
            {
                Interlocked.Add(ref beforeCount, cell.Features.Count);
                List<BaseFeature> lines = cell.FilteredFeatures(filterEvalLine);
                List<BaseFeature> toRemove = new List<BaseFeature>();
                // Walking backwards lets RemoveAt(i) leave the unvisited lower indices intact, and
                // removing the match from lines keeps its twin. With identical lines A at 0 and B
                // at 1, B is dropped at i = 1, so at i = 0 A has no partner left and stays.
                for (int i = lines.Count - 1; i >= 0; i--)
                {
                    BaseFeature line = lines[i];
                    for (int j = 0; j < lines.Count; j++)
                    {
                        if (i != j && FeaturesMatch(line, lines[j]))
                        {
                            toRemove.Add(line);
                            lines.RemoveAt(i);
                            break;
                        }
                    }
                }

                foreach (BaseFeature line in toRemove)
                {
                    cell.Features.Remove(line);
                }

                Interlocked.Add(ref afterCount, cell.Features.Count);
            });
            RaiseEventLogMessage($"Reduced amount of features from {beforeCount} to {afterCount}");
        }

        /// <summary>
        /// Direction matters: line1 matches when each of its vertices is near some vertex of line2.
        /// A short line lying on vertices of a longer one is removed, but not the reverse. A line
        /// with no vertices matches any line whose box overlaps.
        /// </summary>
        private static bool FeaturesMatch(BaseFeature line1, BaseFeature line2)
        {
            if (line1.GetBoundingBox().Overlaps(line2.GetBoundingBox()))
            {
                for (int i = 0; i < line1.NumberOfVertices(-1); i++)
                {
                    if (!VertexOnLine(line2, line1.GetVertex(i, -1)))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares vertex to vertex only, with a distance below 0.01 in vertex coordinates. A
        /// vertex lying on a segment between two vertices does not count.
        /// </summary>
        private static bool VertexOnLine(BaseFeature line, Vector3D vertex)
        {
            for (int j = 0; j < line.NumberOfVertices(-1); j++)
            {
                if ((line.GetVertex(j, -1) - vertex).Length() < 0.01)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

    }
}
