/*
 * Stores, on each grid cell that passes a cell filter, how many of its features pass a feature
 * filter. ScanAttributes registers the chosen attribute name as an Integer in the shared summary
 * dictionary and adds no values. Process builds both filters once, evaluates the cells in
 * parallel, and uses a thread-safe counter to record how many cells got the attribute.
 */
using System;
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps
{
	internal class AddCellAttributeFeatureCount : ProcStep
	{
		/// <summary>
		/// The single count 3 matches the three arguments defined below, none of them optional.
		/// </summary>
		public AddCellAttributeFeatureCount() : base("AddCellAttributeFeatureCount", "Add a new attribute to the selected cells with the value of the feature count.", new int[] { 3 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
		{
            AddArgumentDefinition(Arguments.StepArgumentType.Filter, "filter", "Filter to select cells to add the attribute to.");
            AddArgumentDefinition(Arguments.StepArgumentType.Filter, "filterFeature", "Filter to select the features to count.");
            AddArgumentDefinition(Arguments.StepArgumentType.String, "category", "Name for the attribute to add.");
        }

        public override void Clean()
        {
        }

        public override void ScanAttributes(string[] arguments, bool quick)
        {
            Dictionary<string, AttributeSummary> attributeSummaries = AttributeSummaryDictionary.Instance.Dictionary;
            // Get category name and add to list
            string key = arguments[2];
            // The type is fixed to Integer because the stored value is always a count, not taken
            // from a type;category argument.
            AttributeType attrType = AttributeType.Integer;
            // Check if the key exists in the dictionary, add new key otherwise
            if (!attributeSummaries.ContainsKey(key))
            {
                attributeSummaries.Add(key, new AttributeSummary(key, attrType));
            }
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filterCell = arguments[0];
            string filterFeature = arguments[1];
            string attrName = arguments[2];

            RaiseEventLogMessage($"Adding cell attribute {attrName} to cells {filterCell} with feature count of {filterFeature}", EvviRex.Interfaces.Events.EventLogLevel.Information);
            int count = 0;

            int curCell = 0;
            int numCells = cells.Count;

            FilterEvaluator filterEvalCell = new FilterEvaluator(filterCell, FilterEvaluator.FilterObjectType.Cell);
            FilterEvaluator filterEvalFeature = new FilterEvaluator(filterFeature, FilterEvaluator.FilterObjectType.Feature);

            System.Threading.Tasks.Parallel.ForEach(cells, cell => {
                
                // The feature filter runs only for cells the cell filter accepts, so skipped cells
                // get no attribute at all.
                if (filterEvalCell.MatchesFilter(cell))
                {
                    // Calculate how many features in filter
                    List<BaseFeature> features = cell.FilteredFeatures(filterEvalFeature);

                    // A matching cell with no matching features still gets the attribute, with the
                    // value 0.
                    cell.AddAttribute(attrName, features.Count);
                    
                    System.Threading.Interlocked.Increment(ref count);
                }

                // Progress advances for every cell, including those the cell filter skipped, so it
                // reaches the full range even when few cells match.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Adding cell attribute feature count");
                curCell++;
            });

            RaiseEventLogMessage($"Added attribute to {count} cells", EvviRex.Interfaces.Events.EventLogLevel.Information);
        }
	}
}
