/*
 * Checks a process elevation option against ProcessElevationOptionsValues, passing the label
 * "process elevation operation" to the base enum check. It offers completion entries drawn from
 * that same enum.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class ProcessElevationOptions : StepArgument
    {
        public ProcessElevationOptions(ProcStep step) : base(step, StepArgumentType.ProcessElevationOptions, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<ProcessElevationOptionsValues>(value, "process elevation operation", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<ProcessElevationOptionsValues>();
        }
    }
}
