using EvviRex.Utils;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Simulator version argument limited to a fixed set of exact, case-sensitive names.
    /// </summary>
    public class FsVersion : StepArgument
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the FsVersion class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public FsVersion(ProcStep step) : base(step, StepArgumentType.FSVersion, true) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // This list and the completion list below must be kept in step, because adding a
            // version in one place does not add it in the other.
            if (value == "FSX" || value == "FS2004" || value == "P3D v2" || value == "P3D v4" || value == "P3D v4.4")
            {
                errorMessage = string.Empty;
                return ValidationState.Valid;
            }
            errorMessage = value + " is not a valid FS version";
            return ValidationState.Error;
        }

        /// <summary>
        /// Returns the code completion contained for a particular document state.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // The third argument differs between entries: 0 for FSX, 1 for FS2004 and 2 for the
            // P3D versions. It is an image index passed to DefaultCompletionData.
            return new ICompletionData[] {new DefaultCompletionData("FSX", "Flight Simulator X", 0),
                                          new DefaultCompletionData("P3D v2", "Prepar3D v2", 2),
                                          new DefaultCompletionData("P3D v4", "Prepar3D v4", 2),
                                          new DefaultCompletionData("P3D v4.4", "Prepar3D v4.4", 2),
                                          new DefaultCompletionData("FS2004", "Flight Simulator FS2004", 1)};
        }
        #endregion
    }
}
