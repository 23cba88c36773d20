/*
 * Collapses the whole grid into one cell. Each cell's features and scenery are gathered into a new
 * GridCell. Then the list passed in is cleared and the merged cell is added, so the caller's list
 * ends with a single element.
 */
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps
{
    public class MergeGrid : ProcStep
    {
        public MergeGrid() : base("MergeGrid", "Merge all grid cells into one cell.",
            new int[1], SplitGridRequirement.None, 
            ProcStepStatus.Normal, "None")
        {}

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            var newCell = new GridCell();

            foreach (var cell in cells)
            {
                newCell.Features.AddRange(cell.Features);
                newCell.Scenery.InsertScenery(cell.Scenery);
            }
            cells.Clear();
            cells.Add(newCell);
        }
    }
}
