/*
 * Checks grid size text. The exact value AGN passes. The prefixes LOD, QMID and AF2LEV are
 * stripped and the rest is checked as one number. Text with a semicolon is checked as a two-number
 * list, and anything else as a single number.
 */
using System;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class GridSize : StepArgument
    {
        public GridSize(ProcStep step) : base(step, StepArgumentType.GridSize, false) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            if (value == "AGN")
            {
                errorMessage = string.Empty;
                return ValidationState.Valid;
            }

            // Prefixes are tested before the semicolon case, so "QMID11" is checked as the number
            // "11".
            if (value.StartsWith("LOD"))
                return ValidateNumber(value.Substring(3), true, out errorMessage);

            if (value.StartsWith("QMID"))
                return ValidateNumber(value.Substring(4), true, out errorMessage);

            if (value.StartsWith("AF2LEV"))
                return ValidateNumber(value.Substring(6), true, out errorMessage);

            if (value.Contains(";"))
                return ValidateNumberList(value, 2, false, out errorMessage);

            return ValidateNumber(value, false, out errorMessage);
        }
    }
}
