/*
 * Adds a point feature at every vertex of each filtered feature in each grid cell, tagging each
 * point with a marker attribute and a direction vector. At an end vertex the direction is that of
 * its one segment. At an inner vertex it is the normalized sum of the unit directions of the
 * segments before and after it. The vector is written as "x;y" text with x negated, which is the
 * form CREATEXMLLIBOBJ turns into a heading. The source lines stay in the cell, and the points are
 * added after all lines of that cell are handled.
 */
using System;
using System.Collections.Generic;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
    /// <summary>
    /// Create point line features for all verices of all line features
    /// </summary>
    public class PlacePointsOnLineVertices : ProcStep
    {
        public override string Name() { return "PLACEPOINTSONLINEVERTICES"; }
        public override string SampleLine() { return "PLACEPOINTSONLINEVERTICES|filter|attribute|value|headingAttr"; }
        public override string DescriptionText() { return @"Create new point features at the vertices of the specified
line features. The filter specifies on which objects the
points should be created. Attribute and value specify the
attribute that will be added so you can identify the new
features. Heading attribute is the name of the new attribute
that will store the heading vector values"; }
        public override ProcStepStatus Status() { return ProcStepStatus.Normal; }
        public override string DepricatedReplacedBy() { return string.Empty; }

        public override void Clean()
        {
        }

        public override int MinimumAttributes() { return 4; }
        public override int MaximumAttributes() { return 4; }

        public override SplitGridRequirement GetSplitGridRequirement() { return SplitGridRequirement.None; }

        /// <summary>
        /// Position 0 is the filter and positions 1 to 3 are the attribute name, its value and the
        /// heading attribute name; any other position is None.
        /// </summary>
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
        /// Announces the attributes this step creates: the marker with its fixed value, and the
        /// direction attribute with no listed values because those are computed per vertex; if both
        /// names are equal, Dictionary.Add throws.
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

            RaiseEventLogMessage(string.Format("Placing point features on vertices of lines with filter {0}...", filter), EventLogLevel.Info);

            int totalCells = cells.Count;
            int currentCell = 0;
            int pointsPlaced = 0;

            // Update all cells, define what we want with this cell now
            foreach (GridCell cell in cells)
            {
                // Progress is the current cell's index over the total, so a run of 4 cells reports
                // 0, 0.25, 0.5 and 0.75.
                RaiseProgressMessage(Convert.ToDouble(currentCell) / Convert.ToDouble(totalCells), "Placing point features");

                // Filter which items should be split out
                List<BaseFeature> filtered = cell.FilteredFeatures(filter);

                // Move away lines and create points instead
                List<BaseFeature> newPoints = new List<BaseFeature>();

                // A line of n vertices yields n points, so a three-vertex line adds three.
                foreach (BaseFeature line in filtered)
                {
                    for (int i = 0; i < line.NumberOfVertices(); i++)
                    {
                        PointFeature newPoint = new PointFeature();

                        // Calculate the "average heading" of the connections at the vertex
                        Vector3d heading;

                        // The first vertex looks forward along the first segment and the last
                        // vertex looks back along the final one, since each has only one
                        // neighbour.
                        if (i == 0)
                        {
                            heading = (line.GetVertex(i + 1) - line.GetVertex(i)).Normalize();
                        }
                        else if (i == line.NumberOfVertices() - 1)
                        {
                            heading = (line.GetVertex(i) - line.GetVertex(i - 1)).Normalize();
                        }
                        else
                        {
                            // Unit vectors are summed so both segments weigh the same whatever
                            // their lengths. Example: for vertices (0,0),(1,0),(1,1) the middle
                            // vertex gives (1,0)+(0,1)=(1,1), normalized to about (0.707,0.707)
                            // and stored as about "-0.707;0.707".
                            Vector3d firstHeading = (line.GetVertex(i) - line.GetVertex(i - 1)).Normalize();
                            Vector3d secondHeading = (line.GetVertex(i + 1) - line.GetVertex(i)).Normalize();

                            heading = (firstHeading + secondHeading).Normalize();
                        }

                        // Add the custom attribute
                        newPoint.AddAttribute(attribName, attribValue);

                        // Now we have the heading vector, add the directions to the feature
                        newPoint.AddAttribute(attribHAdd, string.Format("{0};{1}", -heading.x, heading.y));

                        // Update the coordinate to the vertex of the line we have now
                        newPoint.AddVertex(line.GetVertex(i));

                        // Finally, put this point in the list of new points
                        newPoints.Add(newPoint);
                        // Counted over all cells for the final log message.
                        pointsPlaced++;
                    }
                }

                // Copy the new points into the cell
                cell.Features.AddRange(newPoints);

                // Advances the index used for the progress fraction of the next cell.
                currentCell++;
            }

            RaiseEventLogMessage(string.Format("Created {0} point features", pointsPlaced), EventLogLevel.Info);
        }
    }
}
