/*
 * Turns line features into closed polygon strips of a given width. Process reads the filter, width
 * and attribute arguments and walks the grid cells in parallel. It hands each matching line to
 * ExtrudeFeature, which offsets the line by half the width to each side and joins the two offsets
 * into one ring. Each new polygon receives the line's attributes plus one configured attribute and
 * is added to the same cell. The original line is left in place, so the cell ends up holding both.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    internal class LineToPolygon : ProcStep
    {
        public LineToPolygon() : base("LineToPolygon", 
            "Create polygons from lines by given them a width.",
            new int[]{ 4 }, SplitGridRequirement.None, 
            ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to extrude.");
            AddArgumentDefinition(StepArgumentType.Number, "width", "Width in meters to extrude with.");
            AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;category", "Name for the attribute to add.");
            AddArgumentDefinition(StepArgumentType.String, "value", "Value for the attribute to add.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // The user filter is narrowed to LINE features before it is evaluated, which is what
            // lets the loop below treat each match as a LineFeature.
            string filterStr = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "LINE");
            double lineWidth = Converter.ToDouble(arguments[1]);
            // Argument 2 has the form "type;category"; the name and the attribute type are each
            // taken from that one string.
            string name = Attributes.GetCategoryName(arguments[2]);
            AttributeType attrType = Attributes.GetCategoryAttributeType(arguments[2]);
            string value = arguments[3];

            int count = 0;

            int numCell = cells.Count;
            int curCell = 0;

            RaiseEventLogMessage(string.Format("Extruding lines with filter {0}...", filterStr));

            var filterEval = new FilterEvaluator(filterStr, 
                FilterEvaluator.FilterObjectType.Feature);

            // Cells are processed concurrently, so anything shared between iterations must be
            // updated with care, as the polygon count is below.
            Parallel.ForEach(cells, cell =>
            {
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCell),
                    "Extruding lines");
                curCell++;

                // Get all features in the cell that match the filter.
                foreach (var feature in cell.FilteredFeatures(filterEval))
                {
                    // Convert matching features into a new polygon.
                    var polygon = ExtrudeFeature(feature as LineFeature, lineWidth);

                    // Copy all attributes to the polygon and add the new attribute
                    feature.CopyAttributesTo(polygon);
                    // This runs after CopyAttributesTo, so the polygon carries the line's copied
                    // attributes together with the configured one.
                    polygon.AddAttribute(name, value, attrType);

                    // Add the polygon to the feature list.
                    cell.Features.Add(polygon);
                    // count is shared by all parallel iterations, so it is raised atomically
                    // rather than with ++.
                    Interlocked.Increment(ref count);
                }
            });

            RaiseEventLogMessage(string.Format("Extruded {0} polygons", count));
        }

        /// <summary>
        /// The ring is built from lineA in order, then lineB backwards, then lineA's first vertex
        /// again. For width 10 the offsets are +5 and -5. A line with 3 vertices gives A0, A1, A2,
        /// B2, B1, B0, A0, which is 7 vertices. Both offset lines are indexed with the input line's
        /// vertex count.
        /// </summary>
        private static PolygonFeature ExtrudeFeature(LineFeature line, double width)
        {
            LineFeature lineA = line.GetOffsetLine(width / 2.0);
            LineFeature lineB = line.GetOffsetLine(-width / 2.0);

            var vertices = new List<Vector3D>();

            // Create polygon by combining line A and a reversed line B
            for (int i = 0; i < line.NumberOfVertices(); i++)
            {
                vertices.Add(lineA.GetVertex(i));
            }
            // Walking lineB backwards makes the outline run up one side and back down the other,
            // instead of crossing itself between the two ends.
            for (int i = line.NumberOfVertices() - 1; i >= 0; i--)
            {
                vertices.Add(lineB.GetVertex(i));
            }
            // Repeating the first vertex closes the ring.
            vertices.Add(lineA.GetVertex(0));

            return new PolygonFeature(vertices);
        }
    }
}
