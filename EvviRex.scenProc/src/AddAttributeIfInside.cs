/*
 * Tags each feature selected by one filter whose bounding-box center lies inside a polygon
 * selected by a second filter, writing one category/value attribute on it. The script line
 * supplies four or five arguments: the two filters, the category, the value and an optional
 * APPENDVALUE flag. Process handles grid cells in parallel and changes its shared counters through
 * Interlocked. ScanAttributes only reports the category and value the step will add, without
 * reading any cell.
 */
using System;
using System.Collections.Generic;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
    class AddAttributeIfInside : ProcStep
    {
        public override string Name()
        {
            return "ADDATTRIBUTEIFINSIDE";
        }

        public override string SampleLine()
        {
            return "ADDATTRIBUTEIFINSIDE|filter|filterPolygons|category|value|options";
        }

        public override string DescriptionText()
        {
            return "Add a new attribute to all features matching the filter" + Environment.NewLine + "that are inside any of the features in filterPolygons. The listed" + Environment.NewLine + "category and value will be given to those features. The last" + Environment.NewLine + "argument are additional options. Possible values are:" + Environment.NewLine + "  APPENDVALUE: When the attribute already exists the value is not" + Environment.NewLine + "               replaced, but the new value is appended to the" + Environment.NewLine + "               existing one";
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
            // Nothing to clean
        }

        public override int MinimumAttributes()
        {
            return 4;
        }

        public override int MaximumAttributes()
        {
            return 5;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.None;
        }

        /// <summary>
        /// Argument indices follow the sample line: 0 and 1 are filters, 2 and 3 are free text for
        /// category and value, and 4 is the option; any index past 4 is typed None.
        /// </summary>
        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0: return AttributeType.Filter;
                case 1: return AttributeType.Filter;
                case 2: return AttributeType.String;
                case 3: return AttributeType.String;
                case 4: return AttributeType.AddAttributeOptions;
                default: return AttributeType.None;
            }
        }

        /// <summary>
        /// Returns a one-entry map from the category in argument 2 to a list holding only the value
        /// in argument 3, so category|value gives {category: [value]}; the array must hold at least
        /// four items.
        /// </summary>
        public override Dictionary<string,List<string>> ScanAttributes(string[] arguments)
        {
            Dictionary<string, List<string>> retValue = new Dictionary<string, List<string>>();

            string attr = arguments[2];
            string val = arguments[3];

            retValue.Add(attr, new List<string>());
            retValue[attr].Add(val);

            return retValue;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            // The polygon filter is always prefixed with a polygon type clause, so a user filter
            // such as "height>5" becomes "FTYPE=POLYGON;height>5".
            string filterPoly = "FTYPE=POLYGON;" + arguments[1];
            string name = arguments[2];
            string value = arguments[3];

            // unique stays true, replacing an existing value, unless the fifth argument is exactly
            // APPENDVALUE; any other option text is ignored.
            bool unique = true;

            if (arguments.Length > 4)
            {
                if (arguments[4] == "APPENDVALUE")
                {
                    unique = false;
                }
            }

            RaiseEventLogMessage(string.Format("Adding attribute {0} with value {1} to features {2} that are inside {3}", name, value, filter, filterPoly), EvviRex.Interfaces.EventLogLevel.Info);

            int count = 0;
            int curCell = 0;
            int numCells = cells.Count;

            System.Threading.Tasks.Parallel.ForEach(cells, cell =>
            {
                List<BaseFeature> featuresConstraint = cell.FilteredFeatures(filter);
                List<BaseFeature> featurePolyConstraint = cell.FilteredFeatures(filterPoly);

                foreach (BaseFeature feat in featuresConstraint)
                {
                    foreach (BaseFeature poly in featurePolyConstraint)
                    {
                        // The as cast relies on the FTYPE=POLYGON clause having limited this list
                        // to PolygonFeature instances.
                        PolygonFeature polyFeat = poly as PolygonFeature;

                        // Only the center of the feature's bounding box is tested, so a feature
                        // straddling a polygon edge is tagged when its center falls inside.
                        if (polyFeat.IsInside(feat.GetBoundingBox().Center))
                        {
                            feat.AddAttribute(name, value, unique);
                            System.Threading.Interlocked.Increment(ref count);
                            // Stopping at the first containing polygon adds the attribute once per
                            // feature and keeps count equal to the number of tagged features, even
                            // where polygons overlap.
                            break;
                        }
                    }
                }

                // The fraction uses curCell before this cell's increment, so with 4 cells the
                // first report is 0/4 = 0.0.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Adding attribute");
                System.Threading.Interlocked.Increment(ref curCell);
            });

            RaiseEventLogMessage(string.Format("Added attribute to {0} features", count), EvviRex.Interfaces.EventLogLevel.Info);
        }
    }
}
