using System;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Class to check free text (no format limitations)
    /// </summary>
    public class StringArgument : StepArgument
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public StringArgument(ProcStep step) : base(step, StepArgumentType.String, false)
        {

        }

        /// <summary>
        /// Function to check whether the input is valid 
        /// </summary>
        /// <param name="value">value to be validated</param>
        /// <param name="errorMessage">description of error if any given</param>
        /// <returns><list type="bullet">
        /// <item> <term>0</term> <description>Valid</description></item>
        /// <item> <term>-1</term> <description>Invalid</description></item>
        /// </list>
        /// </returns>
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Every value, including an empty one, is accepted.
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }
    }
}
