using System;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Class that describes a pair of semicolon separated values
    /// </summary>
    public class String2 : StepArgument
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public String2(ProcStep step) : base(step, StepArgumentType.String2, false)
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
            // Only the count is checked, so empty halves such as ";" or "a;" are accepted. "a;b;c"
            // is rejected.
            string[] splitvalue = value.Split(';');

            if (splitvalue.Length != 2)
            {
                errorMessage = "Argument " + value + " should provide 2 values";
                return ValidationState.Error;
            }
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }
    }
}
