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
            // Each option maps to the level of the same name, for example COMPLEXITY_NORMAL gives NORMAL;
            // with no option the result is VERY_SPARSE.
            var complexity = EvviRex.Object.DataModel.ImageComplexity.VERY_SPARSE; // Default value

            if (options.Contains("COMPLEXITY_SPARSE"))
            {
                complexity = EvviRex.Object.DataModel.ImageComplexity.SPARSE;
            }
            else if (options.Contains("COMPLEXITY_NORMAL"))
            {
                complexity = EvviRex.Object.DataModel.ImageComplexity.NORMAL;
            }
            else if (options.Contains("COMPLEXITY_DENSE"))
            {
                complexity = EvviRex.Object.DataModel.ImageComplexity.DENSE;
            }
            else if (options.Contains("COMPLEXITY_VERY_DENSE"))
            {
                complexity = EvviRex.Object.DataModel.ImageComplexity.VERY_DENSE;
            }
            else if (options.Contains("COMPLEXITY_EXTREMELY_DENSE"))
            {
                complexity = EvviRex.Object.DataModel.ImageComplexity.EXTREMELY_DENSE;
            }

            return complexity;
        }
    }
}
