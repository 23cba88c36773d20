/*
 * Base for retired steps. The constructor records the name of the step meant to replace it and
 * registers the step with a deprecated status. Process only raises a warning and leaves the cells
 * and arguments untouched.
 */
using System.Collections.Generic;
using EvviRex.Interfaces;

namespace EvviRex.scenProc.Steps
{
    public class DeprecatedStep : ProcStep
    {
        /// <summary>
        /// Every subclass shares this same description text; only the stored replacement name
        /// differs between them.
        /// </summary>
        public DeprecatedStep(string replacementName) : base("This step is deprecated. This step should no longer be used and must be replaced.\nCheck https://tools.example/tutorials/procedure-processing-steps-reference to see what step could be used to replace this one.\nThis step does nothing.\n",
            new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, SplitGridRequirement.None, ProcStepStatus.Deprecated)
        {
            replacementStepName = replacementName;
        }

        public override void Process(System.Collections.Generic.List<DataModel.GridCell> cells, string[] arguments)
        {
            RaiseEventLogMessage("This step is deprecated. This step should no longer be used and must be replaced.\nCheck https://tools.example/tutorials/procedure-processing-steps-reference to see what step could be used to replace this one.", EventLogLevel.Warning);
        }
    }
}
