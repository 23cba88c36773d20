using System;
using System.IO;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Folder argument that must name an existing directory, with quotes stripped.
    /// </summary>
    public class Folder : StepArgument
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the Folder class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public Folder(ProcStep step) : base(step, StepArgumentType.Folder, false) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            string folderName = value.Trim('"');
            // "." is rejected explicitly even though it always exists, so the relative current
            // directory is never accepted here.
            if (folderName == "." || !Directory.Exists(folderName))
            {
                errorMessage = string.Format("Directory {0} does not exist", folderName);
                return ValidationState.Error;
            }
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }

        /// <summary>
        /// Returns whether to display a context menu in the Scenario Processing tool
        /// </summary>
        /// <returns>The ContextMenuType for this argument</returns> 
        public override ContextMenuType GetContextMenuType() { return ContextMenuType.SelectFolder; }
        #endregion
    }
}
