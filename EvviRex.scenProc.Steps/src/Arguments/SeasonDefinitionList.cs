/*
 * Splits the value on ';' and checks each piece with the base season rules, returning the first
 * failing piece's error. A trailing ';' leaves an empty piece, which fails.
 */
using System;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class SeasonDefinitionList : SeasonDefinition
    {
        public SeasonDefinitionList(ProcStep step) : base(step, StepArgumentType.SeasonDefinitionList, false) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            string[] parts = value.Split(';');
            foreach (string part in parts)
            {
                if (base.Validate(part, out errorMessage) == ValidationState.Error)
                        return ValidationState.Error;
            }

            errorMessage = string.Empty;
            return ValidationState.Valid;
        }
    }
}
