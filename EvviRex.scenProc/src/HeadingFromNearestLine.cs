/*
 * For each feature matched by one filter, finds the nearest segment among line features matched by
 * a second filter in the same grid cell and stores a heading derived from that segment's direction
 * as a text attribute. Cells are processed in parallel, and distance is measured from each
 * feature's bounding-box center. A feature is skipped when its cell has no matching line with at
 * least two vertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.Coordinates;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
    public class HeadingFromNearestLine : ProcStep
    {
        public override string Name()
        {
            return "HEADINGFROMNEARESTLINE";
        }

        public override string SampleLine()
        {
            return "HEADINGFROMNEARESTLINE|filterObjects|filterLines|attributeName";
        }

        public override string DescriptionText()
        {
            return string.Empty;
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
            return 3;
        }

        public override int MaximumAttributes()
        {
            return 3;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.None;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0: return AttributeType.Filter;
                case 1: return AttributeType.Filter;
                case 2: return AttributeType.String;
                default: return AttributeType.None;
            }
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filterObject = arguments[0];
            string filterLine = arguments[1];

            // The line filter is always restricted to line features: "*" becomes just FTYPE=LINE,
            // and any other filter gets FTYPE=LINE; prepended.
            if (filterLine == "*")
            {
                filterLine = "FTYPE=LINE";
            }
            else
            {
                filterLine = "FTYPE=LINE;" + filterLine;
            }

            string attributeName = arguments[2];

            RaiseEventLogMessage(string.Format("Adding heading to objects {0} matching closest line from {1}...", filterObject, filterLine), EvviRex.Interfaces.EventLogLevel.Info);

            int numCells = cells.Count;
            int curCell = 0;

            int addedHeading = 0;

            System.Threading.Tasks.Parallel.ForEach(cells, cell =>
            {
                List<BaseFeature> featuresConstraint = cell.FilteredFeatures(filterObject);
                List<BaseFeature> featureLineConstraint = cell.FilteredFeatures(filterLine);

                foreach (BaseFeature feat in featuresConstraint)
                {
                    Vector3d pos = feat.GetBoundingBox().Center;

                    // Starting at double.MaxValue lets the first segment seen always win; the
                    // strict < below keeps the earliest of equally distant segments.
                    double closestDistance = double.MaxValue;
                    Line closestLine = null;

                    foreach (BaseFeature linefeat in featureLineConstraint)
                    {
                        // The as cast relies on the FTYPE=LINE clause; each consecutive vertex
                        // pair forms a segment, so a line with 4 vertices yields 3 segments and
                        // one with a single vertex yields none.
                        LineFeature line = linefeat as LineFeature;

                        for (int i = 0; i < line.NumberOfVertices() - 1; i++)
                        {
                            Line currentLine = new Line(line.GetVertex(i), line.GetVertex(i + 1));
                            double distance = currentLine.DistanceFromPoint(pos);

                            if (distance < closestDistance)
                            {
                                closestDistance = distance;
                                closestLine = currentLine;
                            }
                        }
                    }

                    // closestLine stays null when no segment was seen, and the feature then gets
                    // no attribute and is not counted.
                    if (closestLine != null)
                    {
                        CoordinateConverter cc = new CoordinateConverter();
                        Vector3d curDir = cc.LatLongWGS84toFlatEarthXY(closestLine.EndPoint, closestLine.StartPoint);
                        // The heading is 180 minus the angle between the normalized converted
                        // direction and the +Y axis; if AngleWith returns 30 for a segment, the
                        // stored heading is 150.
                        double heading = 180 - curDir.Normalize().AngleWith(new Vector3d(0, 1, 0));

                        // double.ToString formats with the current culture, so the decimal
                        // separator in the stored text follows the machine's settings.
                        feat.AddAttribute(attributeName, heading.ToString());
                        System.Threading.Interlocked.Increment(ref addedHeading);
                    }
                }

                // Each report uses curCell before this cell's increment, so the first one is 0.0.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Adding heading from nearest line");
                System.Threading.Interlocked.Increment(ref curCell);
            });

            RaiseEventLogMessage(string.Format("Added {0} heading attributes", addedHeading), EvviRex.Interfaces.EventLogLevel.Info);
        }
    }
}
