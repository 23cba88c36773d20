/*
 * Base for retired steps. It passes the name and replacement to ProcStep with an empty description
 * and Deprecated status, and its Process does nothing.
 */
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps
{
    public abstract class DeprecatedStep : ProcStep
    {
        protected DeprecatedStep(string name, string replacedBy) : 
            base(name, string.Empty, new int[] { 0 }, 
            SplitGridRequirement.None, ProcStepStatus.Deprecated, replacedBy)
        {
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
        }
    }
}
