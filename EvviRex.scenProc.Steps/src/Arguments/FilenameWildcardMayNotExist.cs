using System;
using System.IO;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Same checks as FilenameWildcard, but a missing file or folder produces a warning rather than
    /// an error, for outputs that may not exist yet.
    /// </summary>
    public class FilenameWildcardMayNotExist : StepArgument
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the FilenameWildcardMayNotExist class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public FilenameWildcardMayNotExist(ProcStep step) : base(step, StepArgumentType.FilenameWildcardMayNotExist, false) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Quotes are stripped before the path is examined, unlike in FilenameWildcard.
            string fileName = value.Trim('"');
            if (Path.GetFileName(fileName).Contains("*"))
            {
                string dir = Path.GetDirectoryName(fileName);
                // A pattern with no folder part, such as "*.tif", is valid whether or not any
                // files match it.
                if (dir != string.Empty && !Directory.Exists(dir))
                {
                    errorMessage = "The folder " + dir + " does not exist";
                    return ValidationState.Warning;
                }
            }
            else
            {
                {
                    if (!File.Exists(fileName))
                    {
                        errorMessage = "File " + fileName + " does not exist";
                        // This is a warning so the script can still be used when the file only
                        // appears later.
                        return ValidationState.Warning;
                    }
                }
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
