/*
 * Declares ASSIGNUUID as a deprecated step that takes no arguments and whose Process leaves the
 * cells unchanged. DepricatedReplacedBy names ADDATTRIBUTE, whose NEWGUID value produces a GUID
 * attribute.
 */
using System.Collections.Generic;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.scenProc;
using EvviRex.Interfaces;

namespace EvviRex.scenProc
{
    class AssignUuid : ProcStep
    {
        public override string Name()
        {
            return "ASSIGNUUID";
        }

        public override string SampleLine()
        {
            return "ASSIGNUUID";
        }

        public override string DescriptionText()
        {
            return string.Empty;
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Deprecated;
        }

        public override string DepricatedReplacedBy()
        {
            // The returned text is the Name() of the AddAttribute step.
            return "ADDATTRIBUTE";
        }

        public override void Clean()
        {
        }

        public override int MinimumAttributes()
        {
            return 0;
        }

        public override int MaximumAttributes()
        {
            // With both limits at 0, Validate rejects any argument and logs "ASSIGNUUID requires 0
            // arguments".
            return 0;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.None;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            return AttributeType.None;
        }

        /// <summary>
        /// The body is empty, so no cell or feature is touched and no log or progress event is
        /// raised.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
        }
    }
}
