/*
 * Experimental step that fills every grid cell with a square lattice of test points, each tagged
 * obj=test. Cell-relative UV positions are converted to geographic coordinates through the LOD of
 * the cell's autogen tile.
 */
using System;
using System.Collections.Generic;
using EvviRex.Autogen;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps
{
    public class CreateTestGrid : ProcStep
    {
        #region Constructors

        public CreateTestGrid() : 
            base(
                "CreateTestGrid", 
                "Create a test grid with the number of points specified.", 
                new [] { 1 }, 
                SplitGridRequirement.None, 
                ProcStepStatus.Experimental, 
                "None")
        {
            AddArgumentDefinition(StepArgumentType.Number, "numPoint", "The number of points in the test grid.");
        }

        #endregion

        #region Methods

        public override void Clean()
        {
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // The side length is the floored square root of the requested count, so 10 gives 3 and
            // 9 points per cell. The logged total is that per-cell number times the number of
            // cells.
            int gridSize = Convert.ToInt32(Math.Floor(Math.Sqrt(Convert.ToInt32(arguments[0]))));
            int count = 0;

            RaiseEventLogMessage("Starting creating test grid");
            foreach (GridCell cell in cells)
            {
                TerrainLod lod = TerrainLod.GetFromString(cell.AutogenTile.LOD);
                for (int x = 0; x < gridSize; x++)
                {
                    for (int y = 0; y < gridSize; y++)
                    {
                        // UV positions sit at the centres of gridSize equal slices of 0 to 1. For
                        // gridSize 3, that is 1/6, 1/2 and 5/6.
                        Vector3D posUv = new Vector3D(
                            (Convert.ToDouble(x) + 0.5) / Convert.ToDouble(gridSize),
                            (Convert.ToDouble(y) + 0.5) / Convert.ToDouble(gridSize), 0.0);
                        PointFeature pt = new PointFeature(lod.ToGeographicalCoordinates(posUv));
                        pt.AddAttribute("obj", "test");
                        cell.Features.Add(pt);
                        count++;
                    }
                }
            }
            RaiseEventLogMessage($"Created {count} test points");
        }

        #endregion

    }
}
