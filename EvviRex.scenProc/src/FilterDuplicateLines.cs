/*
 * Removes line features that duplicate another line in the same grid cell. Process handles the
 * cells in parallel and takes each cell's line features. It checks each one against the others
 * with FeaturesMatch, which tests vertices through VertexOnLine. One copy of each matching group
 * stays, the rest leave the cell, and feature totals before and after are logged.
 */
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc
{
    public class FilterDuplicateLines : ProcStep
    {
        public override string Name()
        {
            return "FILTERDUPLICATELINES";
        }

        public override string SampleLine()
        {
            return "FILTERDUPLICATELINES";
        }

        public override string DescriptionText()
        {
            return "Remove duplicate lines that are exactly" + Environment.NewLine +
                   "on top of each other";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Experimental;
        }

        public override string DepricatedReplacedBy()
        {
            return string.Empty;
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

        public override void Clean()
        {
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            RaiseEventLogMessage("Filtering duplicate lines...", EventLogLevel.Important);

            // Both counters are shared by all parallel workers, so they change only through
            // Interlocked.Add. They count every feature in a cell, not just lines.
            int beforeCount = 0;
            int afterCount = 0;

            Parallel.ForEach(cells, cell =>
            {
                Interlocked.Add(ref beforeCount, cell.Features.Count);

                List<BaseFeature> lines = cell.FilteredFeatures("FTYPE=LINE");

                List<BaseFeature> remove = new List<BaseFeature>();

                // Walks backward so that RemoveAt(i) never shifts indices still to be visited. A
                // removed line can no longer match later ones. For identical lines at indices 0
                // and 1, index 1 matches index 0 and is removed; index 0 then finds no partner and
                // stays.
                for (int i = lines.Count - 1; i >= 0; i--)
                {
                    BaseFeature line1 = lines[i];

                    for (int k = 0; k < lines.Count; k++)
                    {
                        if (i == k)
                        {
                            continue;
                        }
                        BaseFeature line2 = lines[k];

                        if (FeaturesMatch(line1, line2))
                        {
                            remove.Add(line1);
                            lines.RemoveAt(i);
                            break;
                        }
                    }
                }

                foreach (BaseFeature line in remove)
                {
                    cell.Features.Remove(line);
                }

                Interlocked.Add(ref afterCount, cell.Features.Count);
            });

            RaiseEventLogMessage(string.Format("Reduced amount of features from {0} to {1}", beforeCount, afterCount),
                EventLogLevel.Important);
        }

        /// <summary>
        /// True when the bounding boxes overlap and every vertex of line1 lies near some vertex of
        /// line2. The test runs one way only, so vertex order is ignored and line1 may have fewer
        /// vertices than line2.
        /// </summary>
        private static bool FeaturesMatch(BaseFeature line1, BaseFeature line2)
        {
            if (line1.GetBoundingBox().Overlaps(line2.GetBoundingBox()))
            {
                for (int j = 0; j < line1.NumberOfVertices(); j++)
                {
                    if (!VertexOnLine(line2, line1.GetVertex(j)))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        private static bool VertexOnLine(BaseFeature line, Vector3d vertex)
        {
            for (int i = 0; i < line.NumberOfVertices(); i++)
            {
                // Points count as equal when they are closer than 0.01, so tiny coordinate
                // differences still match.
                if ((line.GetVertex(i) - vertex).Length() < 0.01)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
