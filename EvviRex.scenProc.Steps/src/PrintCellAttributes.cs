using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Interfaces.Events;

// ReSharper disable once CheckNamespace
namespace EvviRex.scenProc.Steps;

/// <summary>
/// Print the grid cell attributes to the event log.
/// </summary>
public class PrintCellAttributes : ProcStep
{
    #region Constructor and Finalizer

    /// <summary>
    /// Initializes a new instance of the ProcStep class.
    /// </summary>
    public PrintCellAttributes() : base("PrintCellAttributes", "Print cell attributes to event log.",
        [1, 2], SplitGridRequirement.None, ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter",
            "Filter to select cells to print.");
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
            // Only the exact text ADDSPECIALATTR turns on printing of the special attributes.
            if (arguments[1] == "ADDSPECIALATTR")
            {
                addSpecialAttr = true;
            }
        }

        var curIter = 0;
        var numCell = cells.Count;
        // The filter is applied to the cell itself, not to its features.
        var filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Cell);

        foreach (var cell in cells)
        {
            // Filter the cell
            if (filterEval.MatchesFilter(cell))
            {
                var text = string.Empty;
                foreach (var attribute in cell.GetAttributes(addSpecialAttr))
                {
                    var value = cell.GetAttribute(attribute);
                    // Each pair is written as name:value with a trailing "|" after every pair, so
                    // the separator character inside a value makes the line ambiguous.
                    text += attribute + ":" + value.StringValue() + "|";
                }

                // Matching cells with no attributes still log an empty line.
                RaiseEventLogMessage(text, EventLogLevel.Information);
            }

            // The progress label is shared with other steps and does not describe printing.
            RaiseProgressMessage(Convert.ToDouble(curIter)/Convert.ToDouble(numCell),"Adding attribute");
            curIter++;
        }
    }

    #endregion

}
