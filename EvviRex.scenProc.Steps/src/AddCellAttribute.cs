/*
 * Sets one attribute on the grid cells themselves, not on their features, for each cell that
 * passes a cell filter. ScanAttributes records the attribute's name, type and literal value in the
 * shared summary dictionary. Process checks the cells in parallel and picks the value the same way
 * the feature version does: a random number, a new braced GUID, the cell's autogen tile LOD, or
 * the literal value. The optional APPENDVALUE flag reaches only the literal branch.
 */
using System;
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps
{
    internal class AddCellAttribute : ProcStep
    {
        /// <summary>
        /// The counts 3 and 4 match the three required arguments plus the optional options
        /// argument.
        /// </summary>
        public AddCellAttribute() : base("AddCellAttribute", "Add a new attribute to the selected cells.", new int[] { 3, 4 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(Arguments.StepArgumentType.Filter, "filter", "Filter to select cells to add the attribute to.");
            AddArgumentDefinition(Arguments.StepArgumentType.AttributeCategory, "type;category", "Name for the attribute to add.");
            AddArgumentDefinition(Arguments.StepArgumentType.String, "value", "Value for the attribute to add. The following values have a special meaning. RND(x) for a random value between 0.0 and x. RND(x,y) for a random value between x and y. NEWGUID adds a new unique guid, TILELOD adds the name of the LOD of the gridcell.");
            AddArgumentDefinition(Arguments.StepArgumentType.AddAttributeOptions, "options", "Optional options. APPENDVALUE specifies that for string attributes the value should be appended instead of replaced.");
        }

        public override void ScanAttributes(string[] arguments, bool quick)
        {
            Dictionary<string, AttributeSummary> attributeSummaries = AttributeSummaryDictionary.Instance.Dictionary;
            // Get category name and add to list
            string key = Attributes.GetCategoryName(arguments[1]);
            AttributeType attrType = Attributes.GetCategoryAttributeType(arguments[1]);
            // Check if the key exists in the dictionary, add new key otherwise
            if (!attributeSummaries.ContainsKey(key))
            {
                attributeSummaries.Add(key, new AttributeSummary(key, attrType));
            }
            // The value is recorded as written, even for a keyword such as NEWGUID, because no
            // keyword check is made here.
            attributeSummaries[key].AddValue(arguments[2]);
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            string attrName = Attributes.GetCategoryName(arguments[1]);
            AttributeType attrType = Attributes.GetCategoryAttributeType(arguments[1]);
            string value = arguments[2];
            bool appendValue = false;
            if (arguments.Length > 3)
            {
                // Only an exact match of APPENDVALUE turns on appending; any other fourth argument
                // is ignored.
                if (arguments[3] == "APPENDVALUE")
                {
                    appendValue = true;
                }
            }
            RaiseEventLogMessage($"Adding attribute {attrName} with value {value} to cells {filter}", EvviRex.Interfaces.Events.EventLogLevel.Information);
            int count = 0;

            int curCell = 0;
            int numCells = cells.Count;
            System.Threading.Tasks.Parallel.ForEach(cells, cell => {
                
                // The cell filter is rebuilt inside the loop for every cell, so each iteration has
                // its own evaluator.
                FilterEvaluator filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Cell);
                if (filterEval.MatchesFilter(cell))
                {
                    // The random branch always passes false for appending, and the GUID and LOD
                    // branches pass no flag, so APPENDVALUE affects only literal values.
                    if (value == "RND1" || value == "RND360" || value.StartsWith("RND("))
                    {
                        cell.AddAttribute(attrName, GetRandomValue(value).ToString(), attrType, false);
                    }
                    else if (value == "NEWGUID")
                    {
                        // The doubled braces are literal, so the GUID is stored wrapped in { and
                        // }. A new GUID is made for each cell.
                        cell.AddAttribute(attrName, string.Format("{{{0}}}", Guid.NewGuid()));
                    }
                    else if (value == "TILELOD")
                    {
                        cell.AddAttribute(attrName, cell.AutogenTile.LOD);
                    }
                    else
                    {
                        // Only here does appendValue reach AddAttribute. Per the option's
                        // description, a string attribute then gets the value appended instead of
                        // replaced.
                        cell.AddAttribute(attrName, value, attrType, appendValue);
                    }
                    
                    // Only cells that pass the filter are counted, while progress below advances
                    // for every cell.
                    System.Threading.Interlocked.Increment(ref count);
                }

                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Adding attribute");
                curCell++;
            });

            RaiseEventLogMessage($"Added attribute to {count} cells", EvviRex.Interfaces.Events.EventLogLevel.Information);
        }
    }
}
