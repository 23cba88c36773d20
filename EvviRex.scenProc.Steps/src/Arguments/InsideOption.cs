/*
 * Validates an inside option by delegating to the shared enum check over InsideOptionValues,
 * passing the label "inside option" to it. Completion entries are built from the same enum, so
 * suggestions and accepted values match.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class InsideOption : StepArgument
    {
        public InsideOption(ProcStep step) : base(step, StepArgumentType.InsideOption, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<InsideOptionValues>(value, "inside option", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<InsideOptionValues>();
        }
    }
}
