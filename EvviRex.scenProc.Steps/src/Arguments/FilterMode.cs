using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Filter-mode argument, validated and completed from FilterModeValues.
    /// </summary>
    public class FilterMode : StepArgument
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the FilterMode class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public FilterMode(ProcStep step) : base(step, StepArgumentType.FilterMode, true) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Errors from the helper are labelled "filter mode".
            return ValidateAllowedEnumValues<FilterModeValues>(value, "filter mode", out errorMessage);
        }

        /// <summary>
        /// Returns the code completion contained for a particular document state.
        /// </summary>
        /// <param name="fileName">The name of the active file.</param>
        /// <param name="textArea">Will receive the TextArea to which the completion data will be added.</param> 
        /// <param name="charTyped">The last character typed by the user.</param> 
        /// <returns>The completion data.</returns> 
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<FilterModeValues>();
        }
        #endregion
    }
}
