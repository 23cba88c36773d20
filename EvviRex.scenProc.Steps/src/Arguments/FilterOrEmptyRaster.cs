/*
 * Lets a filter argument also name an empty raster as "EMPTY" followed by a number, which
 * ValidateNumber checks; any other value goes through the inherited Filter validation. Code
 * completion offers EMPTY08 through EMPTY17 along with the inherited function and attribute
 * entries.
 */
using System.Collections.Generic;
using DigitalRune.Windows.TextEditor.GUI.Completion;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class FilterOrEmptyRaster : Filter
    {
        #region Public members

        public FilterOrEmptyRaster(ProcStep step) : base(step, StepArgumentType.FilterOrEmptyRaster, true) { }

        public override ValidationState Validate(string value, out string errorMessage)
        {
            if (value.StartsWith("EMPTY"))
            {
                // "EMPTY" is five characters, so "EMPTY12" leaves "12" for the number check.
                string lod = value.Substring(5);
                // A value such as "EMPTYX" is judged only by ValidateNumber and never reaches the
                // filter checks.
                return ValidateNumber(lod, true, out errorMessage);
            }
            else return base.Validate(value, out errorMessage);
        }
        #endregion

        #region Protected methods
        protected override ICompletionData[] GenerateAttributeFunctionCompletionData()
        {
            List<ICompletionData> ret = new List<ICompletionData>(new ICompletionData[] {
                new DefaultCompletionData("EMPTY08", "Empty LOD 8 raster", 0),
                new DefaultCompletionData("EMPTY09", "Empty LOD 9 raster", 0),
                new DefaultCompletionData("EMPTY10", "Empty LOD 10 raster", 0),
                new DefaultCompletionData("EMPTY11", "Empty LOD 11 raster", 0),
                new DefaultCompletionData("EMPTY12", "Empty LOD 12 raster", 0),
                new DefaultCompletionData("EMPTY13", "Empty LOD 13 raster", 0),
                new DefaultCompletionData("EMPTY14", "Empty LOD 14 raster", 0),
                new DefaultCompletionData("EMPTY15", "Empty LOD 15 raster", 0),
                new DefaultCompletionData("EMPTY16", "Empty LOD 16 raster", 0),
                new DefaultCompletionData("EMPTY17", "Empty LOD 17 raster", 0)
            });
            // The inherited function and attribute entries are added after the EMPTY entries, so
            // the EMPTY entries come first in the list.
            ret.AddRange(base.GenerateAttributeFunctionCompletionData());
            return ret.ToArray();
        }
        #endregion
    }
}
