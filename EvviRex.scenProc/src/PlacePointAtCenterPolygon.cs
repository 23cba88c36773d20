/*
 * Adds one point feature for each filtered feature in each grid cell. The point is placed at the
 * centre of the feature's bounding box and tagged with a marker attribute and a heading vector.
 * The heading comes from the longer of the first two edges of the feature's minimum area polygon
 * and is stored as "x;y" text, which is the form CREATEXMLLIBOBJ turns back into a heading.
 * ScanAttributes announces the two attributes the step will create. The source features stay in
 * the cell, and the new points are appended after them.
 */
using System;
using System.Collections.Generic;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
    public class PlacePointAtCenterPolygon : ProcStep
    {
        public override string Name() { return "PLACEPOINTATCENTERPOLYGON"; }
        public override string SampleLine() { return "PLACEPOINTATCENTERPOLYGON|filter|attribute|value|headingAttr"; }
        public override string DescriptionText() { return @"Create new point features at the center of the specified
polygon features. The filter specifies in which objects
the points should be created. Attribute and value specify
the attribute that will be added so you can identify the
new features. Heading attribute is the name of the new
attribute that will store the heading vector values"; }
        public override ProcStepStatus Status() { return ProcStepStatus.Normal; }
        public override string DepricatedReplacedBy() { return string.Empty; }

        public override void Clean()
        {
        }

        public override int MinimumAttributes() { return 4; }
        public override int MaximumAttributes() { return 4; }

        public override SplitGridRequirement GetSplitGridRequirement() { return SplitGridRequirement.None; }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0: return AttributeType.Filter;
                case 1: return AttributeType.String;
                case 2: return AttributeType.String;
                case 3: return AttributeType.String;
            }
            return AttributeType.None;
        }

        /// <summary>
        /// Returns each new attribute name with its known values: the marker attribute with its
        /// single fixed value, and the heading attribute with an empty list because its values are
        /// computed per feature. If both names are equal, Dictionary.Add throws ArgumentException.
        /// </summary>
        public override Dictionary<string, List<string>> ScanAttributes(string[] arguments)
        {
            // Parse the new atributes
            Dictionary<string, List<string>> lookup = new Dictionary<string, List<string>>();

            string attribName = arguments[1];
            string attribValue = arguments[2];
            string addAttribName = arguments[3];

            lookup.Add(attribName, new List<string>());
            lookup[attribName].Add(attribValue);

            lookup.Add(addAttribName, new List<string>());

            return lookup;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            string attribName = arguments[1];
            string attribValue = arguments[2];
            string attribHAdd = arguments[3];

            RaiseEventLogMessage(string.Format("Placing point features in polygons with filter {0}...", filter), EventLogLevel.Info);

            int totalCells = cells.Count;
            int currentCell = 0;
            int pointsPlaced = 0;

            // Update all cells, define what we want with this cell now
            foreach (GridCell cell in cells)
            {
                RaiseProgressMessage(Convert.ToDouble(currentCell) / Convert.ToDouble(totalCells), "Placing point features");

                // Filter which items should be split out
                List<BaseFeature> filtered = cell.FilteredFeatures(filter);

                // Move away lines and create points instead
                List<BaseFeature> newPoints = new List<BaseFeature>();

                // Each feature yields exactly one point, whatever its shape.
                foreach (BaseFeature polygon in filtered)
                {
                    // Calculate the minimum area polygon
                    Polygon minPoly = polygon.GetMinimumAreaPolygon();

                    // Calcuate the heading vector
                    Vector3d length1 = minPoly.GetVertex(1).Coor - minPoly.GetVertex(0).Coor;
                    // The two edges meet at vertex 1, so for a rectangle they are two adjacent
                    // sides, and the longer one sets the direction.
                    Vector3d length2 = minPoly.GetVertex(2).Coor - minPoly.GetVertex(1).Coor;
                    Vector3d heading;

                    // Example: edges (4,0) and (0,2) have lengths 4 and 2, so the heading is (1,0)
                    // and is stored as "-1;0" with x negated; when the lengths are equal the
                    // second edge wins.
                    if (length1.Length() > length2.Length())
                    {
                        heading = length1.Normalize();
                    }
                    else
                    {
                        heading = length2.Normalize();
                    }

                    // Create the new point feature
                    PointFeature newPoint = new PointFeature();

                    // Add the custom attribute
                    newPoint.AddAttribute(attribName, attribValue);

                    // Add the directions to the feature
                    newPoint.AddAttribute(attribHAdd, string.Format("{0};{1}", -heading.x, heading.y));

                    // Calculate the center of the polygon
                    newPoint.AddVertex(polygon.GetBoundingBox().Center);

                    // Finally, put this point in the list of new points
                    newPoints.Add(newPoint);
                    // Counted over all cells for the final log message.
                    pointsPlaced++;
                }

                // Copy the new points into the cell
                cell.Features.AddRange(newPoints);

                // Drives the progress fraction, which is the index of the cell being worked on
                // over the cell count.
                currentCell++;
            }

            RaiseEventLogMessage(string.Format("Created {0} point features", pointsPlaced), EventLogLevel.Info);
        }
    }
}
