/*
 * Validates an offset line option against OffsetLineOptionsValues using the shared enum check and
 * its label. Completion offers the members of that same enum, so every suggestion is a value that
 * validation accepts.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;
namespace EvviRex.scenProc.Steps.Arguments
{
    public class OffsetLineOptions : StepArgument
    {
        public OffsetLineOptions(ProcStep step) : base(step, StepArgumentType.OffsetLineOptions, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<OffsetLineOptionsValues>(value, "offset line option", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<OffsetLineOptionsValues>();
        }
    }
}
