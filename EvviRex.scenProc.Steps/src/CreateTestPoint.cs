/*
 * Experimental step that adds one point tagged obj=test at a given longitude and latitude, placed
 * in the cell returned by GridCell.FindLocation.
 */
using System;
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps
{
    public class CreateTestPoint : ProcStep
    {
        #region Constructors

        public CreateTestPoint() : 
            base(
                "CreateTestPoint", 
                "Create a test point at the given location", 
                new [] { 1 }, 
                SplitGridRequirement.None, 
                ProcStepStatus.Experimental, 
                "None")
        {
            AddArgumentDefinition(StepArgumentType.Number2, "lon;lat", "The position of the test point.");
        }

        #endregion

        #region Methods

        public override void Clean()
        {
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // The argument is "lon;lat", parsed with the invariant culture, so "5.1;52.3" uses a
            // dot as the decimal separator whatever the system locale. Without a semicolon, tmp[1]
            // is out of range and the step throws.
            string[] tmp = arguments[0].Split(';');
            double lon = Convert.ToDouble(tmp[0], System.Globalization.CultureInfo.InvariantCulture);
            double lat = Convert.ToDouble(tmp[1], System.Globalization.CultureInfo.InvariantCulture);

            GridCell cell = GridCell.FindLocation(cells, "all", false, false);
            PointFeature pt = new PointFeature(lon, lat, 0.0);
            pt.AddAttribute("obj", "test");
            cell.Features.Add(pt);
            RaiseEventLogMessage($"Created test point at {lon} {lat}");
        }

        #endregion

    }
}
