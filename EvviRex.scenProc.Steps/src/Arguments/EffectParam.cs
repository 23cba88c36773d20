using System.Collections.Generic;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Effect-parameter argument. Any value is accepted, and completion offers a fixed set of
    /// keywords.
    /// </summary>
    public class EffectParam : StepArgument
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the EffectParam class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public EffectParam(ProcStep step) : base(step, StepArgumentType.EffectParam, true) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage) { errorMessage = string.Empty; return ValidationState.Valid; }

        /// <summary>
        /// Returns the code completion contained for a particular document state.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // This list is built fresh on every call. The DAWN, DAY, DUSK and NIGHT entries share
            // one description.
            return new List<ICompletionData>{
                new DefaultCompletionData("RANDOM", "Specifies that the effect occurs randomly", 0),
                new DefaultCompletionData("YEAR", "Specifies that the effect occurs only if the simulation time is within the year range, inclusively", 0),
                new DefaultCompletionData("MOY", "Specifies the months of the year for which the effect occurs", 0),
                new DefaultCompletionData("DOM", "Specifies the days of the month for which the effect occurs", 0),
                new DefaultCompletionData("HOD", "Specifies the hours of the day for which the effect occurs", 0),
                new DefaultCompletionData("MOH", "Specifies the minutes of the hour for which the effect occurs", 0),
                new DefaultCompletionData("SOM", "Specifies the seconds of the minute for which the effect occurs", 0),
                new DefaultCompletionData("DAWN", "Specifies that the effect should only occur during certain periods of the day", 0),
                new DefaultCompletionData("DAY", "Specifies that the effect should only occur during certain periods of the day", 0),
                new DefaultCompletionData("DUSK", "Specifies that the effect should only occur during certain periods of the day", 0),
                new DefaultCompletionData("NIGHT", "Specifies that the effect should only occur during certain periods of the day", 0),
                new DefaultCompletionData("DURATION", "Specifies, in seconds, the duration of the effect", 0),
            }.ToArray();
        }
        #endregion
    }
}
