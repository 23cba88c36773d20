using System;
using System.Collections.Generic;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Validates terrain vector export options, where each entry is either REPLACECELLS or an entry
    /// that ExtractQmid parses as positive.
    /// </summary>
    public class ExportTerrainVectorOptions : StepArgument
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the ExportTerrainVectorOptions class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public ExportTerrainVectorOptions(ProcStep step) : base(step, StepArgumentType.ExportTerrainVectorOptions, true) { }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Empty entries from an empty value or stray ';' are only accepted if ExtractQmid
            // returns a positive number for them.
            foreach (string singleValue in value.Split(';'))
            {
                if (singleValue != "REPLACECELLS" && ExtractQmid(singleValue) <= 0)
                {
                    errorMessage = string.Format("{0} is not a valid export terrain BGL option", singleValue);
                    return ValidationState.Error;
                }
            }
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }

        /// <summary>
        /// Returns the code completion contained for a particular document state.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> ret = new List<ICompletionData>();
            // Suggestions cover indices 1 through 15 only, giving 30 QMID entries. For example,
            // i=3 yields "QMID3NAME" and "QMID3FOLDER".
            for (int i = 1; i < 16; i++)
            {
                string qmidFolder = string.Format("QMID{0}FOLDER", i);
                string qmidName = string.Format("QMID{0}NAME", i);
                ret.Add(new DefaultCompletionData(qmidName, qmidName, 0));
                ret.Add(new DefaultCompletionData(qmidFolder, qmidFolder, 0));
            };
            // REPLACECELLS is placed after all the QMID entries.
            ret.Add(new DefaultCompletionData("REPLACECELLS", "REPLACECELLS", 0));
            return ret.ToArray();
        }
        #endregion
    }
}
