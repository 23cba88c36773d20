/*
 * Accepts a single number, delegating the whole check to the base ValidateNumber with its flag set
 * to true.
 */
namespace EvviRex.scenProc.Steps.Arguments
{
    public class Number : StepArgument
    {
        public Number(ProcStep step) : base(step, StepArgumentType.Number, false) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateNumber(value, true, out errorMessage);
        }
    }
}
