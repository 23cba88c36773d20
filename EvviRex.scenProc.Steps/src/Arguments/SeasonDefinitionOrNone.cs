/*
 * Accepts the exact, case-sensitive text "NONE" in addition to anything the base season rules
 * accept. Any other value gets the base check and its message.
 */
namespace EvviRex.scenProc.Steps.Arguments
{
    public class SeasonDefinitionOrNone : SeasonDefinition
    {
        public SeasonDefinitionOrNone(ProcStep step) : base(step, StepArgumentType.SeasonDefinitionOrNone, false) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            if(value == "NONE")
            {
                errorMessage = string.Empty;
                return ValidationState.Valid;
            }

            return base.Validate(value, out errorMessage);
        }
    }
}
