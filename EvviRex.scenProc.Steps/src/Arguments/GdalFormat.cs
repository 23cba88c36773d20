using System.Collections.Generic;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// GDAL output format argument, checked against the write drivers that GdalHelper reports at
    /// run time.
    /// </summary>
    public class GdalFormat : StepArgument
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the GdalFormat class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public GdalFormat(ProcStep step) : base(step, StepArgumentType.GdalFormat, true) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // The driver list is requested again on every validation and on every completion
            // request.
            foreach (string driverName in GdalHelper.GetGDALWriteDrivers())
            {
                // The comparison ignores case, so "gtiff" matches a driver named GTiff, although
                // the completion list offers names in their original casing.
                if (string.Equals(value, driverName, System.StringComparison.OrdinalIgnoreCase)) { errorMessage = string.Empty; return ValidationState.Valid; }
            }
            errorMessage = string.Format("{0} is not a valid GDAL driver name", value);
            return ValidationState.Error;
        }

        /// <summary>
        /// Returns the code completion contained for a particular document state.
        /// </summary>
        /// <param name="fileName">The name of the active file.</param>
        /// <param name="textArea">Will receive the TextArea to which the completion data will be added.</param> 
        /// <param name="charTyped">The last character typed by the user.</param> 
        /// <returns>The completion data.</returns> 
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> ret = new List<ICompletionData>();
            // Each driver name is used both as the completion text and as its description.
            foreach (string driverName in GdalHelper.GetGDALWriteDrivers()) ret.Add(new DefaultCompletionData(driverName, driverName, 0));
            return ret.ToArray();
        }
        #endregion
    }
}
