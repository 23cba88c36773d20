/*
 * Argument type for choosing a simulator version: it accepts exactly four version strings and
 * offers the same four as editor completion entries. It passes StepArgumentType.FSVersion to the
 * StepArgument base.
 */
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class FSVersion : StepArgument
    {
        #region Constructors

        public FSVersion(ProcStep step) : base(step, StepArgumentType.FSVersion, true)
        {
        }

        #endregion

        #region Methods

        #region Implementation of StepArgument

        /// <summary>
        /// Matching is exact and case-sensitive, so "fsx" or "P3D v3" fail. A valid value leaves
        /// errorMessage empty rather than null.
        /// </summary>
        public override ValidationState Validate(string value, out string errorMessage)
        {
            if (value == "FSX" ||
                value == "FS2004" ||
                value == "P3D v2" ||
                value == "P3D v4")
            {
                errorMessage = string.Empty;
                return ValidationState.Valid;
            }

            errorMessage = $"{value} is not a valid FS version";
            return ValidationState.Error;
        }

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // Lists the same four values that Validate accepts, in a different order. The third
            // argument of each entry picks its image.
            return new List<ICompletionData>()
            {
                new DefaultCompletionData("FSX", "Flight Simulator X", 0),
                new DefaultCompletionData("P3D v2", "Prepar3D v2", (int)CompletionImageId.P3E),
                new DefaultCompletionData("P3D v4", "Prepar3D v4", (int)CompletionImageId.P3E),
                new DefaultCompletionData("FS2004", "Flight Simulator FS2004", 1)
            }.ToArray();
        }

        #endregion

        #endregion

    }
}
