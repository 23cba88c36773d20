using System;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Validates a building option argument, where the only form accepted is a MAXRATIO setting
    /// with a number above 1.0.
    /// </summary>
    public class BuildingOptions : StepArgument
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the BuildingOptions class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public BuildingOptions(ProcStep step) : base(step, StepArgumentType.BuildingOptions, false) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            if (value.Contains("MAXRATIO="))
            {
                // The value is split on every '=', so only the text between the first and second
                // '=' is parsed. A leading prefix before MAXRATIO is ignored, because Contains is
                // used rather than StartsWith.
                string[] res = value.Split('=');
                double resDouble = 0.0;
                if (double.TryParse(res[1], out resDouble))
                {
                    // A MAXRATIO of exactly 1.0 is rejected, so for example "MAXRATIO=1.5" passes
                    // and "MAXRATIO=1" does not.
                    if (resDouble <= 1.0)
                    {
                        errorMessage = "The MAXRATIO value should have a value bigger than 1.0";
                        return ValidationState.Error;
                    }
                    else
                    {
                        errorMessage = string.Empty;
                        return ValidationState.Valid;
                    }
                }
            }
            // A MAXRATIO whose number does not parse falls through to here, and so does any other
            // text.
            errorMessage = string.Format("{0} is not a valid building option", value);
            return ValidationState.Error;
        }

        #endregion
    }
}
