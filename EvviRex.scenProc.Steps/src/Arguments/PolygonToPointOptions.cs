/*
 * Checks a polygon to point option against PolygonToPointOptionsValues with
 * ValidateAllowedEnumValues and a descriptive label. It returns completion entries built from that
 * enum, so the editor suggests exactly the names validation accepts.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class PolygonToPointOptions : StepArgument
    {
        public PolygonToPointOptions(ProcStep step) : base(step, StepArgumentType.PolygonToPointOptions, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<PolygonToPointOptionsValues>(value, "polygon to point option", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<PolygonToPointOptionsValues>();
        }
    }
}
