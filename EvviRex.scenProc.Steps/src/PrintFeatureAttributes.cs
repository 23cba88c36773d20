using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Interfaces.Events;
// ReSharper disable once CheckNamespace
namespace EvviRex.scenProc.Steps;

/// <summary>
/// Print the feature attributes to the event log.
/// </summary>
public class PrintFeatureAttributes : ProcStep
{
    #region Constructor and Finalizer

    /// <summary>
    /// Initializes a new instance of the ProcStep class.
    /// </summary>
    public PrintFeatureAttributes() : base("PrintFeatureAttributes", "Print feature attributes to event log.",
        [1, 2], SplitGridRequirement.None, ProcStepStatus.Normal,
        "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to print.");
        AddArgumentDefinition(StepArgumentType.PrintAttributeOptions, "options",
            "ADDSPECIALATTR to specify the special attributes should also be printed.");
    }

    #endregion

    #region IProcStep Members

    /// <summary>
    /// Process a the cells in the specified list of cells using
    /// the argument values specified
    /// </summary>
    /// <param name="cells">List with GridCell instances to process</param>
    /// <param name="arguments">The argument values needed by the step</param>
    public override void Process(List<GridCell> cells, string[] arguments)
    {
        var filter = arguments[0];
        var addSpecialAttr = false;
        if (arguments.Length > 1)
        {
            if (arguments[1] == "ADDSPECIALATTR")
            {
                addSpecialAttr = true;
            }
        }

        var curIter = 0;
        var numCell = cells.Count;
        // Here the filter selects features, unlike the cell step, where it is applied to cells.
        var filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);

        foreach (var cell in cells)
        {
            // Filter the features and print the attributes to the event log
            var featList = cell.FilteredFeatures(filterEval);
            foreach (var feat in featList)
            {
                var text = string.Empty;
                foreach (var attribute in feat.GetAttributes(addSpecialAttr))
                {
                    var value = feat.GetAttribute(attribute);
                    // Each feature produces one log line built from name:value pairs, each
                    // followed by "|".
                    text += attribute + ":" + value.StringValue() + "|";
                }

                RaiseEventLogMessage(text, EventLogLevel.Information);
            }

            // Progress advances per cell, not per feature, so one cell with many features holds it
            // still.
            RaiseProgressMessage(Convert.ToDouble(curIter)/Convert.ToDouble(numCell),"Adding attribute");
            curIter++;
        }

    }

    #endregion
}
