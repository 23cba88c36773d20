using System;

namespace EvviRex.scenProc.Steps
{
    public static class OptionsHelper
    {
        /// <summary>
        /// Checks if a specific option is contained in the options string.
        /// </summary>
        /// <param name="options">The string containing options.</param>
        /// <param name="config">The option to check for.</param>
        /// <returns>True if the option exists in the string, false otherwise.</returns>
        public static bool ContainsOption(string options, Enum config)
        {
            // Matching is a plain substring test on the enum name, so an option whose name is
            // contained in a longer one also matches.
            return options.Contains(config.ToString());
        }

        /// <summary>
        /// Parses the complexity string and returns the corresponding ImageComplexity value.
        /// </summary>
        /// <param name="options">The options string to search for complexity values.</param>
        /// <returns>ImageComplexity enum value.</returns>
        public static EvviRex.Object.DataModel.ImageComplexity ParseComplexity(string options)
        {
            // Each option maps one level lower in name, for example COMPLEXITY_NORMAL gives Thin;
            // with no option the result is VeryVeryThin.
            var complexity = EvviRex.Object.DataModel.ImageComplexity.VeryVeryThin; // Default value

            if (options.Contains("COMPLEXITY_SPARSE"))
            {
                complexity = EvviRex.Object.DataModel.ImageComplexity.VeryThin;
            }
            else if (options.Contains("COMPLEXITY_NORMAL"))
            {
                complexity = EvviRex.Object.DataModel.ImageComplexity.Thin;
            }
            else if (options.Contains("COMPLEXITY_DENSE"))
            {
                complexity = EvviRex.Object.DataModel.ImageComplexity.Normal;
            }
            else if (options.Contains("COMPLEXITY_VERY_DENSE"))
            {
                complexity = EvviRex.Object.DataModel.ImageComplexity.Thick;
            }
            else if (options.Contains("COMPLEXITY_EXTREMELY_DENSE"))
            {
                complexity = EvviRex.Object.DataModel.ImageComplexity.VeryThick;
            }

            return complexity;
        }
    }
}
