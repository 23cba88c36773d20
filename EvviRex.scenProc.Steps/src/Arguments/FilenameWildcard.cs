using System;
using System.IO;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// File argument that may contain a '*' wildcard in the file-name part. For a wildcard, only
    /// the folder is checked.
    /// </summary>
    public class FilenameWildcard : StepArgument
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the FilenameWildcard class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public FilenameWildcard(ProcStep step) : base(step, StepArgumentType.FilenameWildcard, false) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Like Filename and FilenameWildcardMayNotExist, this class strips surrounding quotes,
            // so a quoted path is checked without its quotes.
            value = value.Trim('"');
            if (Path.GetFileName(value).Contains("*"))
            {
                string dir = Path.GetDirectoryName(value);
                // A bare pattern such as "*.shp" has an empty directory and is accepted without
                // any check. A '*' in the folder part is not treated as a wildcard.
                if (dir != string.Empty && !Directory.Exists(dir))
                {
                    errorMessage = "The folder " + dir + " does not exist";
                    return ValidationState.Error;
                }
            }
            else
            {
                if (!File.Exists(value))
                {
                    errorMessage = "The file " + value + " does not exist";
                    return ValidationState.Error;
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
