using System.Collections.Generic;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Combine all grid cells into one cell again.
    /// </summary>
	public class MergeGrid : ProcStep
	{
        public override string Name() { return "MERGEGRID"; }
        public override string SampleLine() { return "MERGEGRID"; }
        /// <summary>
        /// This reverses the split grid step; cell scenery is not carried over, so only features
        /// remain.
        /// </summary>
        public override string DescriptionText() { return @"Combine all the different grid cells into one cells again.
This is the reverse of the split grid step. All existing
autogen objects will be lost on this step."; }
        public override ProcStepStatus Status() { return ProcStepStatus.Normal; }
        public override string DepricatedReplacedBy() { return string.Empty; }

        public override void Clean()
        {
        }
	
		public override int  MinimumAttributes() {return 0;}
		public override int  MaximumAttributes() {return 0;}
		
		public override SplitGridRequirement GetSplitGridRequirement() {return SplitGridRequirement.None;}

		public override AttributeType GetAttributeType(int attributeNum) 
		{
			return AttributeType.None;
		}
		
		public override void Process(List<GridCell> cells, string[] arguments) 
		{
            // Fetch the features from all the cells and put them in a single  cell
            GridCell newCell = new GridCell();
            foreach (GridCell cell in cells)
            {
                newCell.Features.AddRange(cell.Features);
            }

            // Now clear the global cells list and move the new cell into it
            cells.Clear();
            cells.Add(newCell);
		}
	}
}
