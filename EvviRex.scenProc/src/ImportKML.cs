/*
 * Keeps the IMPORTKML step name known while doing nothing: it reports itself as deprecated, points
 * to IMPORTOGR instead, takes no arguments, and its Process leaves the cells unchanged.
 */
using System.Collections.Generic;
using EvviRex.ObjectModel3D;
using EvviRex.Interfaces;

namespace EvviRex.scenProc
{
    /// <summary>
    /// EvviRex Processing Step
    /// 
    /// IMPORTKML
    /// 
    /// Deprecated step, replaced by IMPORTOGR
    /// 
    /// </summary>
    public class ImportKML : ProcStep
    {
        public override string Name() { return "IMPORTKML"; }
        public override string SampleLine() { return "IMPORTKML"; }
        public override string DescriptionText() { return string.Empty; }
        /// <summary>
        /// Deprecated status together with DepricatedReplacedBy tells callers which step to use
        /// instead.
        /// </summary>
        public override ProcStepStatus Status() { return ProcStepStatus.Deprecated; }
        public override string DepricatedReplacedBy() { return "IMPORTOGR"; }

        public override void Clean()
        {
        }

        public override int MinimumAttributes() { return 0; }
        public override int MaximumAttributes() { return 0; }

        public override SplitGridRequirement GetSplitGridRequirement() { return SplitGridRequirement.None; }
        public override AttributeType GetAttributeType(int attributeNum) { return AttributeType.None; }

        public override void Process(List<GridCell> cells, string[] arguments) { }
    }
}
