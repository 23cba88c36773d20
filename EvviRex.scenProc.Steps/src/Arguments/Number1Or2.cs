/*
 * Checks a two-number list like Number2 does, but also sets the extra trailing flag of
 * ValidateNumberList.
 */
namespace EvviRex.scenProc.Steps.Arguments
{
    public class Number1Or2 : StepArgument
    {
        public Number1Or2(ProcStep step) : base(step, StepArgumentType.Number1Or2, false) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateNumberList(value, 2, true, out errorMessage, true);
        }
    }
}
