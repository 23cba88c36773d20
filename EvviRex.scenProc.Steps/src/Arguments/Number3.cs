/*
 * Checks a list of three numbers through ValidateNumberList, with the third argument true as in
 * Number2 and Number4.
 */
namespace EvviRex.scenProc.Steps.Arguments
{
    public class Number3 : StepArgument
    {
        public Number3(ProcStep step) : base(step, StepArgumentType.Number3, false) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateNumberList(value, 3, true, out errorMessage);
        }
    }
}
