using System;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Validates semicolon-separated BGL export flags. Each entry must be a known keyword or an
    /// entry that ExtractQmid turns into a positive number.
    /// </summary>
    public class ExportBglOptions : StepArgument
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the ExportBglOptions class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public ExportBglOptions(ProcStep step) : base(step, StepArgumentType.ExportBglOptions, false) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // An empty value, or a doubled or trailing ';', produces an empty entry. That entry is
            // rejected unless ExtractQmid returns a positive number for it.
            foreach (string singleValue in value.Split(';'))
            {
                // Keyword matching is case-sensitive. A result of zero or less from ExtractQmid
                // counts as "not a QMID entry".
                if (singleValue != "KEEPXML" && singleValue != "KEEPX" && singleValue != "KEEPMDL" && singleValue != "NODRAWCALLBATCHING" && singleValue != "NOCRASH" && ExtractQmid(singleValue) <= 0)
                {
                    errorMessage = string.Format("{0} is not a valid export BGL option", singleValue);
                    return ValidationState.Error;
                }
            }
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }
        #endregion
    }
}
