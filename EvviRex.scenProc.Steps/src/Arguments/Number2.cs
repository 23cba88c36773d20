/*
 * Checks a list of two numbers through ValidateNumberList, with its third argument set to true.
 */
namespace EvviRex.scenProc.Steps.Arguments
{
    public class Number2 : StepArgument
    {
        public Number2(ProcStep step) : base(step, StepArgumentType.Number2, false) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateNumberList(value, 2, true, out errorMessage);
        }
    }
}
