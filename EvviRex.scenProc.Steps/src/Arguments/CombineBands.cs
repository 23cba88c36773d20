using System;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Validates a band mapping made of exactly four semicolon-separated entries.
    /// </summary>
    public class CombineBands : StepArgument
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the CombineBands class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public CombineBands(ProcStep step) : base(step, StepArgumentType.CombineBands, false) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // An empty value splits into a single empty entry, so it fails the count check below.
            // A trailing ';' adds a fifth, empty entry and fails too.
            string[] values = value.Split(';');
            if (values.Length != 4)
            {
                errorMessage = string.Format("Attribute {0} does not specify 4 bands", value);
                return ValidationState.Error;
            }
            foreach (string singleValue in values)
            {
                // Each entry must be "-1" or a letter A or B followed by a digit 0 to 3. The
                // comparison is case-sensitive, so "a0" is rejected. An example of a valid value
                // is "A0;A1;B2;-1".
                if (singleValue != "-1" && singleValue != "A0" && singleValue != "A1" && singleValue != "A2" &&
                    singleValue != "A3" && singleValue != "B0" && singleValue != "B1" && singleValue != "B2" &&
                    singleValue != "B3")
                {
                    errorMessage = string.Format("{0} is not a valid band specification", singleValue);
                    return ValidationState.Error;
                }
            }
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }
        #endregion
    }
}
