/*
 * Checks an MSFS exclude option against MsfsExcludeOptionsValues with the base enum check, passing
 * it a descriptive label. It offers completion entries generated from that same enum, so valid
 * choices and suggestions stay identical.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class MsfsExcludeOptions : StepArgument
    {
        public MsfsExcludeOptions(ProcStep step) : base(step, StepArgumentType.MsfsExcludeOptions, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<MsfsExcludeOptionsValues>(value, "MSFS exclude options", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<MsfsExcludeOptionsValues>();
        }
    }
}
