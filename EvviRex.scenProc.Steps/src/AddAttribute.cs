/*
 * Adds one attribute to every feature that passes a filter, visiting the grid cells in parallel.
 * ScanAttributes records the attribute's name, type and value in the shared summary dictionary.
 * For RND values it records the result of GetMaximumRandomValue instead of the text. Process picks
 * the value for each feature: a random number, a new braced GUID, the LOD of the cell's autogen
 * tile, or the literal string passed with the category's type. A thread-safe counter tallies the
 * changed features for the closing log message.
 */
using System;
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    public class AddAttribute : ProcStep
    {
        public AddAttribute() : base("AddAttribute", "Add a new attribute to the selected features.", new int[] { 3 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(Arguments.StepArgumentType.Filter, "filter", "Filter to select features to add the attribute to.");
            // The attribute name and its AttributeType both come from this one argument, in
            // ScanAttributes and in Process.
            AddArgumentDefinition(Arguments.StepArgumentType.AttributeCategory, "type;category", "Name for the attribute to add.");
            AddArgumentDefinition(Arguments.StepArgumentType.String, "value", "Value for the attribute to add. The following values have a special meaning. RND(x) for a random value between 0.0 and x. RND(x,y) for a random value between x and y. NEWGUID adds a new unique guid, TILELOD adds the name of the LOD of the gridcell  the feature is in.");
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
                // The first step to use a name fixes its type; later steps with the same name only
                // add values to the existing summary.
                attributeSummaries.Add(key, new AttributeSummary(key, attrType));
            }

            string rndValue = arguments[2];
            if (rndValue.StartsWith("RND"))
            {
                attributeSummaries[key].AddValue(GetMaximumRandomValue(rndValue));
                return;
            }
            attributeSummaries[key].AddValue(rndValue);
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // One evaluator is built from the filter text and shared by all parallel iterations.
            FilterEvaluator filterEval = new FilterEvaluator(arguments[0], FilterEvaluator.FilterObjectType.Feature);
            string attrName = Attributes.GetCategoryName(arguments[1]);
            AttributeType attrType = Attributes.GetCategoryAttributeType(arguments[1]);
            string value = arguments[2];
            RaiseEventLogMessage($"Adding attribute {attrName} with value {value} to features {arguments[0]}", EvviRex.Interfaces.Events.EventLogLevel.Information);
            int count = 0;

            int curCell = 0;
            int numCells = cells.Count;
            System.Threading.Tasks.Parallel.ForEach(cells, cell =>
            {
                foreach (BaseFeature feature in cell.FilteredFeatures(filterEval))
                {
                    // Only RND1, RND360 and the RND( forms take the random branch. Other text that
                    // starts with RND falls through and is stored literally.
                    if (value == "RND1" || value == "RND360" || value.StartsWith("RND("))
                    {
                        // GetRandomValue is called once per feature, so each feature gets its own
                        // draw.
                        feature.AddAttribute(attrName, GetRandomValue(value).ToString(), attrType, false);
                    }
                    else if (value == "NEWGUID")
                    {
                        // The doubled braces in the format string are literal braces, so the
                        // stored GUID is wrapped in { and }. A fresh GUID is made for each
                        // feature.
                        feature.AddAttribute(attrName, string.Format("{{{0}}}", Guid.NewGuid()));
                    }
                    else if (value == "TILELOD")
                    {
                        // The LOD comes from the cell the feature is in, so features in different
                        // cells can get different LOD names.
                        feature.AddAttribute(attrName, cell.AutogenTile.LOD);
                    }
                    else
                    {
                        feature.AddAttribute(attrName, value, attrType);
                    }
                    
                    // Interlocked keeps the shared counter exact while cells run on several
                    // threads.
                    System.Threading.Interlocked.Increment(ref count);
                }
                // Progress is curCell divided by the cell count; for example, 3 of 8 gives 0.375.
                // It is read before the increment, so it stays below 1.0.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Adding attribute");
                curCell++;
            });

            RaiseEventLogMessage($"Added attribute to {count} features", EvviRex.Interfaces.Events.EventLogLevel.Information);
        }
    }
}
