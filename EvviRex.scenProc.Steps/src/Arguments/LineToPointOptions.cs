/*
 * Validates a line to point option against LineToPointOptionsValues through
 * ValidateAllowedEnumValues and builds completion entries from the same enum. Both calls reuse
 * base class helpers, so this class adds no logic of its own.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class LineToPointOptions : StepArgument
    {
        public LineToPointOptions(ProcStep step) : base(step, StepArgumentType.PolygonToPointOptions, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<LineToPointOptionsValues>(value, "line to point option", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<LineToPointOptionsValues>();
        }
    }
}
