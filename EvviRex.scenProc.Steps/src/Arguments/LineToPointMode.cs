/*
 * Checks a line to point mode against the member names of LineToPointModeValues through the base
 * helper. It lists those same names for completion, so suggestions come from the enum that
 * validation uses.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class LineToPointMode : StepArgument
    {
        public LineToPointMode(ProcStep step) : base(step, StepArgumentType.LineToPointMode, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<LineToPointModeValues>(value, "line to point mode", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<LineToPointModeValues>();
        }
    }
}
