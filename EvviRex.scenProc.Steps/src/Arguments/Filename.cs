using System;
using System.IO;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// File argument that must name an existing file, with any surrounding quotes stripped.
    /// </summary>
    public class Filename : StepArgument
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the Filename class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public Filename(ProcStep step) : base(step, StepArgumentType.Filename, false) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Trim removes every leading and trailing '"', so a path written as "\"C:\\a.shp\"" is
            // checked as C:\a.shp.
            string fileName = value.Trim('"');
            if (!File.Exists(fileName))
            {
                errorMessage = "The file " + fileName + " does not exist";
                return ValidationState.Error;
            }
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }

        /// <summary>
        /// Returns whether to display a context menu in the Scenario Processing tool
        /// </summary>
        /// <returns>The ContextMenuType for this argument</returns> 
        public override ContextMenuType GetContextMenuType() { return ContextMenuType.SelectFile; }
        #endregion
    }
}
