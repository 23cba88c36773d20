/*
 * Adds one point feature tagged obj=test at a longitude and latitude given in a single
 * semicolon-separated argument. The point goes into the cell chosen by GridCell.FindLocation.
 */
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvviRex.scenProc.Steps.Experimental
{
    /// <summary>
    /// Create a single test point at a given location
    /// </summary>
    public class CreateTestPoint : ProcStep
    {

        public CreateTestPoint()
            : base("CreateTestPoint", "Create a test point at the given location", [1], SplitGridRequirement.None, ProcStepStatus.Experimental)
        {

            AddArgumentDefinition(StepArgumentType.Number2, "lon;lat", "The position of the test point.");
        }

        /// <summary>
        /// Called after whole loop completes
        /// </summary>
        public override void Clean()
        {

        }

        /// <summary>
        /// Entry point for Process function.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string[] lonlat = arguments[0].Split(';');
            // Parsing uses the invariant culture, so a dot is the decimal separator on any system
            // locale; "5.56;52.36" gives lon 5.56 and lat 52.36.
            double lon = Convert.ToDouble(lonlat[0], CultureInfo.InvariantCulture);
            double lat = Convert.ToDouble(lonlat[1], CultureInfo.InvariantCulture);

            GridCell cell = GridCell.FindLocation(cells, "all", false, false);
            // Longitude becomes the x value and latitude the y value of the point.
            PointFeature pf = new PointFeature(lon, lat, 0);
            pf.AddAttribute("obj", "test");
            cell.Features.Add(pf);           

            RaiseEventLogMessage($"Created test point at {lon} {lat}", Interfaces.Events.EventLogLevel.Information);

        }
    }
}
