/*
 * Validates a polygon to point mode against PolygonToPointModeValues through the base enum helper.
 * It generates completion entries from the same enum, so accepted values and editor suggestions
 * come from one shared definition.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class PolygonToPointMode : StepArgument
    {
        public PolygonToPointMode(ProcStep step) : base(step, StepArgumentType.PolygonToPointMode, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateAllowedEnumValues<PolygonToPointModeValues>(value, "polygon to point mode", out errorMessage);
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<PolygonToPointModeValues>();
        }
    }
}
