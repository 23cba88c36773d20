/*
 * Validates an import BGL option against the names in ImportBglOptionsValues through the base
 * class enum check. It offers the same enum names as editor completion entries, so accepted values
 * and suggestions come from one list.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class ImportBglOptions : StepArgument
    {
        public ImportBglOptions(ProcStep step) : base(step, StepArgumentType.ImportBglOptions, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<ImportBglOptionsValues>(value, "import BGL option", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<ImportBglOptionsValues>();
        }
    }
}
