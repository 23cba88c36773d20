/*
 * Gives each feature matching the first filter a heading taken from the nearest line segment.
 * Candidate segments come from line features in the same grid cell that match the second filter.
 * The heading is stored as an attribute under the given name. Cells are processed in parallel, and
 * the counters shared between threads are updated with Interlocked. A feature with no candidate
 * line in its cell gets no attribute.
 */
using System;
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;
using EvviRex.Geometry;
using EvviRex.Coordinates;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.Interfaces.Events;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Determines the heading for a OBJECTPOINT.
    /// </summary>
    public class HeadingFromNearestLine : ProcStep
    {
        /// <summary>
        /// Creates a new object.
        /// </summary>
        public HeadingFromNearestLine()
            : base("HeadingFromNearestLine", "Determine the heading of an objects from the nearest line.", 
            new int[] { 3 }, SplitGridRequirement.None, ProcStepStatus.Normal)
        {
            AddArgumentDefinition(Arguments.StepArgumentType.Filter, "filter", "Filter to select features that the heading should be calculated for.");
            AddArgumentDefinition(Arguments.StepArgumentType.Filter, "filterLines", "Filter to select the lines that the heading will be derived from.");
            AddArgumentDefinition(Arguments.StepArgumentType.String, "hdg", "Name for the heading attribute to add.");
        }

        /// <summary>
        /// Process function
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            // Restricts the line filter to LINE features, which the LineFeature cast in the inner
            // loop relies on.
            string lineFilter = FilterEvaluator.LimitFilterToFeatureType(arguments[1], "LINE");
            string attributeName = arguments[2];
            
            RaiseEventLogMessage($"Adding heading to objects {filter} matching closest line from {lineFilter}...", EventLogLevel.Information);
            int numCells = cells.Count;
            int curCell = 0;            
            int addedHeading = 0;

            FilterEvaluator filterEvalObject = new FilterEvaluator(filter);
            FilterEvaluator filterEvalLine = new FilterEvaluator(lineFilter);
            // Each cell is handled on its own: a nearer line lying in a neighbouring cell is never
            // considered.
            Parallel.ForEach(cells, (cell) =>
            {
                List<BaseFeature> objects = cell.FilteredFeatures(filterEvalObject);
                List<BaseFeature> lines = cell.FilteredFeatures(filterEvalLine);

                foreach (BaseFeature feat in objects)
                {
                    // The reference point is the centre of the feature's bounding box, not a
                    // centroid.
                    Vector3D p = feat.GetBoundingBox().Center;
                    
                    // Find minimum line distance
                    double minDistance = double.MaxValue;
                    Line minLine = null;
                    foreach (BaseFeature linefeat in lines)
                    {
                        LineFeature lf = linefeat as LineFeature;
                        // Go over all line segments
                        for (int i = 0; i < lf.NumberOfVertices() - 1; i++)
                        {
                            Line l = new Line(lf.GetVertex(i), lf.GetVertex(i + 1));
                            double distance = l.DistanceFromPoint(p);
                            // Strict less-than keeps the first segment found when two distances
                            // tie.
                            if (distance < minDistance)
                            {
                                minDistance = distance;
                                minLine = l;
                            }
                        }
                    }
                    if (minLine != null)
                    {
                        // Expresses the segment's end point in flat-earth XYZ relative to its
                        // start point, which yields the segment's direction vector.
                        Vector3D vectorLine = new CoordinateConverter().LatLongWGS84toFlatEarthXYZ(minLine.EndPoint, minLine.StartPoint);
                        // The heading is 180 minus the angle between that direction and +Y; a
                        // segment pointing along +Y gives angle 0 and heading 180. The direction
                        // follows vertex order, so a line drawn the other way gives a different
                        // heading.
                        double heading = 180d - vectorLine.Normalize().AngleWith(new Vector3D(0,1,0));
                        feat.AddAttribute(attributeName, heading);
                        Interlocked.Increment(ref addedHeading);
                    }
                }
                // Progress is reported before the counter is incremented, so the first value
                // reported is 0.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Adding heading from nearest line");
                Interlocked.Increment(ref curCell);
            });
            
            RaiseEventLogMessage($"Added {addedHeading} heading attributes", EventLogLevel.Information);
        }
    }
}
