/*
 * Validates a roof type against RoofTypeValues through the base enum check. Completion offers the
 * same enum's names, so the editor suggests exactly the roof types validation accepts.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class RoofType : StepArgument
    {
        public RoofType(ProcStep step) : base(step, StepArgumentType.RoofType, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<RoofTypeValues>(value, "roof type", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<RoofTypeValues>();
        }
    }
}
