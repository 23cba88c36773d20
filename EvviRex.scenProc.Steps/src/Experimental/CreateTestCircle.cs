/*
 * Places a ring of test point features around a center point. Process reads the six arguments in
 * the order the constructor defines them and picks one cell with GridCell.FindLocation. It then
 * adds numPoint points evenly spaced by angle, each carrying the given attribute value and a
 * heading attribute derived from its angle.
 */
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System;
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps.Experimental
{
    /// <summary>
    /// Create a test circle with a given point count, center and radius.
    /// </summary>
    public class CreateTestCircle : ProcStep
    {

        public CreateTestCircle()
            : base("CreateTestCircle", "Create a test circle with the number of points specified.", [6], SplitGridRequirement.None, ProcStepStatus.Experimental)
        {

            // The definitions are positional: Process reads arguments[0] to [5] in exactly this
            // order, so reordering them changes what each index means.
            AddArgumentDefinition(StepArgumentType.Number, "numPoint", "The number of points in the test grid.");
            AddArgumentDefinition(StepArgumentType.Number2, "centerx;centery", "The center position of the circle.");
            AddArgumentDefinition(StepArgumentType.Number, "radius", "The radius in degrees.");
            AddArgumentDefinition(StepArgumentType.AttributeCategory, "attr;category", "The attribute category and name to add.");
            AddArgumentDefinition(StepArgumentType.String, "value", "The value to assign." );
            AddArgumentDefinition(StepArgumentType.String, "hdg", "The name of the heading attribute." );
            
        }

        /// <summary>
        /// Called after whole loop completes, use for garbage collection.
        /// </summary>
        public override void Clean()
        {
        }

        /// <summary>
        /// Entry point for Process function.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            int numPoint = Convert.ToInt32(arguments[0]);
            string[] argCenter = arguments[1].Split(';');
            double cx = Converter.ToDouble(argCenter[0], 0, true);
            double cy = Converter.ToDouble(argCenter[1], 0, true);
            double radius = Converter.ToDouble(arguments[2], 0, true);
            string catName = Attributes.GetCategoryName(arguments[3]);
            AttributeType attrType = Attributes.GetCategoryAttributeType(arguments[3]);
            string attrValue = arguments[4];
            string attrHdg = arguments[5];

            RaiseEventLogMessage("Starting creating test circle", Interfaces.Events.EventLogLevel.Information);

            // All points go into this single cell; they are not spread over the cells list.
            GridCell cell = GridCell.FindLocation(cells, "all", false, false);

            // Spacing is equal around the full circle. With numPoint 4 the step is 90, giving
            // angles 0, 90, 180 and 270. With 0 the loop does not run.
            double angleStep = 360d / numPoint;
            double angle = 0;
            for (int i = 0; i < numPoint; i++)
            {
                // Degrees are converted to radians, so angle 0 lands at (cx + radius, cy) and
                // angle 90 at (cx, cy + radius).
                double x = cx + radius * Math.Cos(angle * Math.PI / 180);
                double y = cy + radius * Math.Sin(angle * Math.PI / 180);
                PointFeature pf = new PointFeature(x, y, 0);
                pf.AddAttribute(catName, attrValue, attrType);
                // Heading is 90 minus the angle, so the four points above get 90, 0, -90 and -180.
                pf.AddAttribute(attrHdg, 90-angle);
                cell.Features.Add(pf);
                angle += angleStep;
            }

            RaiseEventLogMessage($"Created {numPoint} test points", Interfaces.Events.EventLogLevel.Information);
        }
    }
}
