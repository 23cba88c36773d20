/*
 * Checks a sample mode against SampleModeValues through the shared base helper. It builds
 * completion entries from that same enum, keeping suggestions aligned with the values validation
 * allows.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class SampleMode : StepArgument
    {
        public SampleMode(ProcStep step) : base(step, StepArgumentType.SampleMode, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<SampleModeValues>(value, "sample mode", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<SampleModeValues>();
        }
    }
}
