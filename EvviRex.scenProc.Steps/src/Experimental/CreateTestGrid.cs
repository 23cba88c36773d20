/*
 * Fills every grid cell with a square lattice of test points tagged obj=test. Each cell's autogen
 * tile LOD turns positions within the tile into geographic coordinates, and the total across all
 * cells is logged.
 */
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System;
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps.Experimental
{
    /// <summary>
    /// Create a test grid with a given number of points.
    /// </summary>
    public class CreateTestGrid : ProcStep
    {

        public CreateTestGrid()
            : base("CreateTestGrid", "Create a test grid with the number of points specified.", [1], SplitGridRequirement.None, ProcStepStatus.Experimental)
        {

            AddArgumentDefinition(StepArgumentType.Number, "numPoint", "The number of points in the test grid.");
        }
        /// <summary>
        /// Called after whole loop completes
        /// </summary>
        public override void Clean()
        {


        }


        /// <summary>
        /// Entry point for Process function, called for 
        /// each file in the loop.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // The requested count is rounded down to a square. A request of 10 gives a side of 3,
            // so 9 points per cell, and 0 gives none.
            int numPoints = Convert.ToInt32(Math.Floor(Math.Sqrt(Convert.ToInt32(arguments[0]))));
            int pos = 0;
            RaiseEventLogMessage("Starting creating test grid", Interfaces.Events.EventLogLevel.Information);

            foreach (GridCell cell in cells)
            {
                Autogen.TerrainLod lod = Autogen.TerrainLod.GetFromString(cell.AutogenTile.LOD);
                for (int i = 0; i < numPoints; i++)
                {
                    for (int j = 0; j < numPoints; j++)
                    {
                        // Points sit at the centers of the lattice squares, so with side 3 they
                        // fall at 1/6, 1/2 and 5/6 on each axis and never on the tile edge.
                        var point = new Geometry.Vector3D((Convert.ToDouble(i) + 0.5) / Convert.ToDouble(numPoints), (Convert.ToDouble(j) + 0.5) / Convert.ToDouble(numPoints), 0);
                        PointFeature pf = new PointFeature(lod.ToGeographicalCoordinates(point));
                        pf.AddAttribute("obj", "test");
                        cell.Features.Add(pf);
                        // pos counts across all cells, so the log shows the side squared times the
                        // number of cells.
                        pos++;
                    }
                }
            }

            RaiseEventLogMessage($"Created {pos} test points", Interfaces.Events.EventLogLevel.Information);

        }
    }

}
