/*
 * Runs the same two-number list check as Number2, except that ValidateNumberList gets false as its
 * third argument.
 */
namespace EvviRex.scenProc.Steps.Arguments
{
    public class Number2NoZero : StepArgument
    {
        public Number2NoZero(ProcStep step) : base(step, StepArgumentType.Number2NoZero, false) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateNumberList(value, 2, false, out errorMessage);
        }
    }
}
