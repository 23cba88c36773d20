using System.Collections.Generic;
using DigitalRune.Windows.TextEditor.GUI.Completion;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Filter argument that also accepts the exact word NONE to mean no filter.
    /// </summary>
    public class FilterOrNone : Filter
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the FilterOrNone class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public FilterOrNone(ProcStep step) : base(step, StepArgumentType.FilterOrNone, true) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // The match is exact and case-sensitive, so "none" or " NONE" goes on to the filter
            // validator.
            if (value == "NONE")
            {
                errorMessage = string.Empty;
                return ValidationState.Valid;
            }
            else return base.Validate(value, out errorMessage);
        }
        #endregion

        #region Protected methods
        protected override ICompletionData[] GenerateAttributeFunctionCompletionData()
        {
            // NONE is offered ahead of the base functions and attributes.
            List<ICompletionData> ret = new List<ICompletionData>(new ICompletionData[] {
                new DefaultCompletionData("NONE", "No filter specified", 0)
            });
            // This base list includes attributeCompletion, which the constructor chain used here
            // leaves unfilled until a simulator-version reload.
            ret.AddRange(base.GenerateAttributeFunctionCompletionData());
            return ret.ToArray();
        }
        #endregion
    }
}
