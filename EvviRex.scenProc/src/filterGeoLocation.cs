/*
 * Keeps only the features whose vertices all lie strictly inside a rectangle given as xmin, xmax,
 * ymin and ymax, and logs how many passed in each cell. Each cell is handled in turn, and its kept
 * features replace its list in place.
 */
using System;
using System.Collections.Generic;
using EvviRex.Utils;
using EvviRex.ObjectModel3D;
using EvviRex.Interfaces;

namespace EvviRex.scenProc
{
	/// <summary>
	/// Filter away features that are not within the given geo-locations
	/// This can be used to extract only a certain area
	/// </summary>
    public class FilterGeoLocation : ProcStep
    {
        public override string Name()
        {
            return "FILTERGEOLOCATION";
        }

        public override string SampleLine()
        {
            return "FILTERGEOLOCATION|xmin|xmax|ymin|ymax";
        }

        public override string DescriptionText()
        {
            return "Remove all features that are not within the given area";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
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
            return 4;
        }

        public override int MaximumAttributes()
        {
            return 4;
        }

        public override ProcStep.SplitGridRequirement GetSplitGridRequirement()
        {
            return ProcStep.SplitGridRequirement.None;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0: return AttributeType.Number;
                case 1: return AttributeType.Number;
                case 2: return AttributeType.Number;
                case 3: return AttributeType.Number;
            }

            return AttributeType.None;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // No ordering of the bounds is checked. If xmin >= xmax or ymin >= ymax, every feature
            // that has vertices is removed.
            double xmin = Converter.ToDouble(arguments[0]);
            double xmax = Converter.ToDouble(arguments[1]);
            double ymin = Converter.ToDouble(arguments[2]);
            double ymax = Converter.ToDouble(arguments[3]);

            int initial;
            List<BaseFeature> copyList;
            bool outside;
            Vector3d vec;
            int finalCount;

            foreach (GridCell cell in cells)
            {
                initial = cell.Features.Count;
                copyList = new List<BaseFeature>();

                foreach (BaseFeature feat in cell.Features)
                {
                    outside = false;
                    // A feature with no vertices is never marked outside and is therefore kept.
                    // The loop keeps running after the first outside vertex, which does not change
                    // the result.
                    for (int v = 0; v < feat.NumberOfVertices(); v++)
                    {
                        vec = feat.GetVertex(v);

                        // The comparisons are strict, so a vertex on the border counts as outside.
                        // With xmin = 5, a vertex at x = 5 removes its feature.
                        if (!(vec.x > xmin && vec.x < xmax &&
                            vec.y > ymin && vec.y < ymax))
                        {
                            outside = true;
                        }
                    }

                    if (!outside)
                    {
                        copyList.Add(feat);
                    }
                }
                // Clear followed by AddRange keeps the same list object, so anything holding a
                // reference to cell.Features sees the filtered contents.
                cell.Features.Clear();
                cell.Features.AddRange(copyList);

                finalCount = cell.Features.Count;
                RaiseEventLogMessage(string.Format("Filtered features on geo location: {0} of {1} features passed",
                                finalCount, initial),
                            EventLogLevel.Message);
            }
        }
    }
}
