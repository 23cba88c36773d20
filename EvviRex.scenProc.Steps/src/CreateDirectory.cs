using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;

namespace EvviRex.scenProc.Steps;

/// <summary>
/// The folder is created once, and the cells are ignored.
/// </summary>
public class CreateDirectory : ProcStep
{
    public CreateDirectory() : base("CreateDirectory", "Create a new folder.", [1],
        SplitGridRequirement.None, ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.String, "folder", "Folder to create.");
    }

    /// <summary>
    /// Execute the create folder step
    /// </summary>
    /// <param name="cells">Processed cells</param>
    /// <param name="arguments">Step arguments</param>
    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Parse arguments
        string folder = arguments[0];

        // Create folder if not already available
        Directory.CreateDirectory(folder);
        RaiseEventLogMessage($"Created folder {folder}", EventLogLevel.Information);
    }
}
