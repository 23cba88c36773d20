using EvviRex.scenProc.DataModel;
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps.Deprecated
{
    /// <summary>
    /// Base class for all steps that are not used anymore.
    /// </summary>
    public abstract class DeprecatedStep : ProcStep
    {
        /// <summary>
        /// Deprecated steps take no arguments and have an empty description. The replacedBy value
        /// is handed to the base step so that users can be pointed to the successor.
        /// </summary>
        protected DeprecatedStep(string name, string replacedBy)
            : base(name, string.Empty, [0], SplitGridRequirement.None, ProcStepStatus.Deprecated, replacedBy)
        {
        }

        /// <summary>
        /// This override does nothing, so a deprecated step leaves the cells unchanged.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
        }
    }
}
