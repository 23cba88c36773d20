/*
 * Validates an MSFS version argument against the MsfsVersionValues enum through the base helper.
 * It returns completion entries drawn from the same enum, keeping suggestions in step with what
 * validation accepts.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class MsfsVersion: StepArgument
    {
        public MsfsVersion(ProcStep step) : base(step, StepArgumentType.MsfsVersion, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<MsfsVersionValues>(value, "MSFS version", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<MsfsVersionValues>();
        }
    }
}
