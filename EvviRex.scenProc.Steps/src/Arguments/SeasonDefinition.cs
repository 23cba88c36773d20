/*
 * Checks season text made of month numbers joined by commas and hyphen ranges, or a lone "*", and
 * turns such text into a comma-separated list of month names. Validate and GetVariation share this
 * format. Subclasses reuse Validate through the second constructor, which takes their own argument
 * type.
 */
using System;
using System.IO;


namespace EvviRex.scenProc.Steps.Arguments
{
    public class SeasonDefinition : StepArgument
    {
        public SeasonDefinition(ProcStep step) : base(step, StepArgumentType.SeasonDefinition, false) { }

        public SeasonDefinition(ProcStep step, StepArgumentType argumentType, bool codeCompletion) : base(step, argumentType, codeCompletion) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            // Empty text fails here, which also makes empty pieces fail when a subclass checks
            // parts one at a time.
            if (value.Length == 0)
            {
                errorMessage = string.Format("Attribute {0} is not a valid season definition", value);
                return ValidationState.Error;
            }

            // A star is allowed only as the whole value, so "*" passes but "1,*" fails.
            if (value.Contains("*") && value.Length > 1)
            {
                errorMessage = string.Format("Attribute {0} is not a valid season definition", value);
                return ValidationState.Error;
            }

            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (!Char.IsDigit(c) && c != ',' && c != '-' && c != '*')
                {
                    errorMessage = string.Format("Attribute {0} is not a valid season definition", value);
                    return ValidationState.Error;
                }

                // Each separator needs a digit on both sides, so "3-5,9" passes while "-3", "3-"
                // and "3,,4" fail. Month ranges are not checked, so "13" passes.
                if (c == '-' || c == ',')
                {
                    if (i == 0 ||
                        (i > 0 && !Char.IsDigit(value[i - 1])))
                    {
                        errorMessage = string.Format("Attribute {0} is not a valid season definition", value);
                        return ValidationState.Error;
                    }

                    if (i == value.Length - 1 ||
                        (i < value.Length - 1 && !Char.IsDigit(value[i + 1])))
                    {
                        errorMessage = string.Format("Attribute {0} is not a valid season definition", value);
                        return ValidationState.Error;
                    }                   
                }                
            }

            errorMessage = string.Empty;
            return ValidationState.Valid;
        }

        /// <summary>
        /// Maps "*" to "Day" and otherwise expands each comma piece. A range whose end is below its
        /// start wraps past December, so "11-2" sets the end to 14 and yields
        /// November,December,January,February.
        /// </summary>
        public static string GetVariation(string seasonDef)
        {
            if (seasonDef == "*")
                return "Day";


            string tmp = string.Empty;
            foreach (string substr in seasonDef.Split(','))
            {
                if (substr.Contains("-"))
                {
                    string[] parts = substr.Split('-');
                    // Pieces are parsed with Convert.ToInt32, which throws on empty or non-numeric
                    // text. Validate rejects such pieces.
                    int from = Convert.ToInt32(parts[0]);
                    int to = Convert.ToInt32(parts[1]);

                    if (to < from)
                        to += 12;

                    for (int i = from; i <= to; i++)
                    {
                        tmp += tmp.Length > 0 ? "," : string.Empty;
                        tmp += GetMonth(i);
                    }
                }
                else
                {
                    tmp += tmp.Length > 0 ? "," : string.Empty;
                    tmp += GetMonth(Convert.ToInt32(substr));
                }
            }

            return tmp;
        }

        private static string GetMonth(int month)
        {
            // Taking the value modulo 12 lets wrapped range values map back, so 13 gives January
            // and both 12 and 0 give December. Only negative input reaches the throwing default.
            switch (month % 12)
            {
                case 1: return "January";
                case 2: return "February";
                case 3: return "March";
                case 4: return "April";
                case 5: return "May";
                case 6: return "June";
                case 7: return "July";
                case 8: return "August";
                case 9: return "September";
                case 10: return "October";
                case 11: return "November";
                case 0: return "December";
                default: throw new InvalidDataException("Unexpected month " + month);
            }
        }
    }
}
