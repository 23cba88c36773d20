/*
 * Accepts an OGR format only when it names one of the write drivers reported by GdalHelper, and
 * offers those driver names as completions.
 */
using System;
using System.Collections.Generic;

using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class OgrFormat : StepArgument
    {
        public OgrFormat(ProcStep step) : base(step, StepArgumentType.OgrFormat, true) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            // The driver list is fetched again on every call and compared ignoring case, so "abc"
            // passes if "ABC" is listed. An empty driver list rejects every value.
            foreach (string formatStr in scenProc.DataModel.GdalHelper.GetOGRWriteDrivers())
            {
                if (String.Equals(value, formatStr, StringComparison.OrdinalIgnoreCase))
                {
                    errorMessage = string.Empty;
                    return ValidationState.Valid;
                }
            }

            errorMessage = string.Format("{0} is not a valid OGR driver name", value);
            return ValidationState.Error;
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> completionData = new List<ICompletionData>();

            foreach (string formatStr in scenProc.DataModel.GdalHelper.GetOGRWriteDrivers())
                completionData.Add(new DefaultCompletionData(formatStr, formatStr, -1));

            return completionData.ToArray();
        }
    }
}
