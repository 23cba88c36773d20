/*
 * Adds buffered copies of selected features to each grid cell and tags every new feature with a
 * fixed attribute. ScanAttributes records the category and value in the shared attribute summary
 * dictionary. Process runs over the cells in parallel, collects each cell's new features, and
 * appends them in one call once all filtered features are buffered.
 */
namespace EvviRex.scenProc.Steps;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;

/// <summary>
/// Buffers a feature by a given size in degrees.
/// </summary>
public class BufferFeatures : ProcStep
{
    public BufferFeatures() : base("BufferFeatures", "Add a buffer around a feature.", [4], SplitGridRequirement.None, ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to buffer.");
        AddArgumentDefinition(StepArgumentType.Number, "bufferSize", "The size in degrees of the buffer.");
        AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;category", "Name for the attribute to add.");
        AddArgumentDefinition(StepArgumentType.String, "value", "Value for the attribute to add.");
    }

    public override void ScanAttributes(string[] arguments, bool quick)
    {
        // The first step to use a category creates its summary entry; later ones only add their
        // value to it.
        Dictionary<string, AttributeSummary> attrDict = AttributeSummaryDictionary.Instance.Dictionary;
        string categoryName = Attributes.GetCategoryName(arguments[2]);
        AttributeType categoryType = Attributes.GetCategoryAttributeType(arguments[2]);
        string value = arguments[3];
        if(!attrDict.ContainsKey(categoryName))
        {
            attrDict.Add(categoryName, new(categoryName, categoryType));
        }
        attrDict[categoryName].AddValue(value);
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        string filter = arguments[0];
        double size = Converter.ToDouble(arguments[1]);
        string name = Attributes.GetCategoryName(arguments[2]);
        AttributeType attrType = Attributes.GetCategoryAttributeType(arguments[2]);
        string value = arguments[3];
        RaiseEventLogMessage($"Buffering features {filter}", EventLogLevel.Information);

        int count = 0;
        int curCell = 0;
        int numCells = cells.Count;
        FilterEvaluator filterEval = new(filter, FilterEvaluator.FilterObjectType.Feature);
        Parallel.ForEach(cells,
            cell =>
            {
                // New features go into a separate list and reach the cell only after every
                // filtered feature has been buffered.
                List<BaseFeature> features = cell.FilteredFeatures(filterEval);
                List<BaseFeature> newFeatures = [];
                foreach(BaseFeature feature in features)
                {
                    // Buffer yields new features (a negative size can split a polygon); the original
                    // stays in the cell and only the new ones get the attribute.
                    foreach (BaseFeature newFeature in feature.Buffer(size))
                    {
                        newFeature.AddAttribute(name, value, attrType);
                        newFeatures.Add(newFeature);
                    }
                }
                cell.Features.AddRange(newFeatures);
                // count totals new features, not source features, and is added atomically because
                // cells run in parallel. A feature whose Buffer returns two pieces adds 2.
                Interlocked.Add(ref count, newFeatures.Count);
                // Progress is the share of cells handled before this one; for example, 10 of 40
                // gives 0.25.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Buffering features");
                ++curCell;
            });
        RaiseEventLogMessage($"Buffered {count} features", EventLogLevel.Information);
    }
}
