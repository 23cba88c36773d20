/*
 * Validates a print attribute option against the members of PrintAttributeOptionsValues using the
 * shared base check. The completion list is generated from the same enum, which keeps suggestions
 * and validation in agreement.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class PrintAttributeOptions : StepArgument
    {
        public PrintAttributeOptions(ProcStep step) : base(step, StepArgumentType.PrintAttributeOptions, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<PrintAttributeOptionsValues>(value, "print attribute option", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<PrintAttributeOptionsValues>();
        }
    }
}
