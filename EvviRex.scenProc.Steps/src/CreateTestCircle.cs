/*
 * Experimental step that places a ring of test points around a centre, each tagged with a chosen
 * attribute and a heading. All points go into the single cell returned by GridCell.FindLocation.
 * The six arguments are read in the order they are defined in the constructor.
 */
using System;
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    public class CreateTestCircle : ProcStep
    {
        #region Constructors

        public CreateTestCircle() : 
            base(
                "CreateTestCircle", 
                "Create a test circle with the number of points specified.", 
                new [] { 6 }, 
                SplitGridRequirement.None, 
                ProcStepStatus.Experimental, 
                "None")
        {
            AddArgumentDefinition(StepArgumentType.Number, "numPoint", "The number of points in the test grid.");
            AddArgumentDefinition(StepArgumentType.Number2, "centerx;centery", "The center position of the circle.");
            AddArgumentDefinition(StepArgumentType.Number, "radius", "The radius in degrees.");
            AddArgumentDefinition(StepArgumentType.AttributeCategory, "attr;category", "The attribute category and name to add.");
            AddArgumentDefinition(StepArgumentType.String, "value", "The value to assign.");
            AddArgumentDefinition(StepArgumentType.String, "hdg", "The name of the heading attribute.");
        }

        #endregion

        #region Methods

        public override void Clean()
        {
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            int num = Convert.ToInt32(arguments[0]);
            string[] centre = arguments[1].Split(';');
            double centreLon = Converter.ToDouble(centre[0], 0.0);
            double centreLat = Converter.ToDouble(centre[1], 0.0);
            double rad = Converter.ToDouble(arguments[2], 0.0);
            string attrib = Attributes.GetCategoryName(arguments[3]);
            AttributeType type = Attributes.GetCategoryAttributeType(arguments[3]);
            string value = arguments[4];
            string heading = arguments[5];

            RaiseEventLogMessage("Starting creating test circle");
            GridCell cell = GridCell.FindLocation(cells, "all", false, false);
            // Points are spaced evenly in degrees. With num = 0 the division yields infinity, but
            // the loop never runs, so no point is added.
            double incr = 360.0 / num;
            double angle = 0.0;
            for (int i = 0; i < num; i++)
            {
                // The radius is added directly to longitude and latitude, so the ring is a circle
                // in degree space. For num = 4, the angles are 0, 90, 180 and 270, and the points
                // lie east, north, west and south of the centre.
                double lon = centreLon + rad * Math.Cos(angle * Math.PI / 180.0);
                double lat = centreLat + rad * Math.Sin(angle * Math.PI / 180.0);
                PointFeature pt = new PointFeature(lon, lat, 0.0);
                pt.AddAttribute(attrib, value, type, false);
                // Heading is 90 minus the angle, giving 90, 0, -90 and -180 for those four points.
                // The values are not wrapped into 0 to 360.
                pt.AddAttribute(heading, 90.0 - angle);
                cell.Features.Add(pt);
                angle += incr;
            }
            RaiseEventLogMessage($"Created {num} test points");
        }

        #endregion

    }

}
