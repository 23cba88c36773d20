/*
 * Checks a list of four numbers through ValidateNumberList, with the third argument true as in
 * Number2 and Number3.
 */
namespace EvviRex.scenProc.Steps.Arguments
{
    public class Number4 : StepArgument
    {
        public Number4(ProcStep step) : base(step, StepArgumentType.Number4, false) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateNumberList(value, 4, true, out errorMessage);
        }
    }
}
