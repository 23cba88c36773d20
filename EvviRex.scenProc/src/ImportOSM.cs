/*
 * Registers the IMPORTOSM step name with no attributes. Status marks it deprecated and names
 * IMPORTOGR as its replacement. ScanAttributes returns an empty dictionary and Process leaves the
 * cells unchanged.
 */
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using System.Collections.Generic;

namespace EvviRex.scenProc
{
    public class ImportOSM : ProcStep
    {
        #region Implementation of ProcStep
        public override string Name()
        {
            return ("IMPORTOSM");
        }

        public override string SampleLine()
        {
            return ("IMPORTOSM");
        }

        public override string DescriptionText()
        {
            return (string.Empty);
        }

        public override ProcStepStatus Status()
        {
            return (ProcStepStatus.Deprecated);
        }

        public override string DepricatedReplacedBy()
        {
            // The returned name is the step that the deprecation status points users to instead of
            // this one.
            return ("IMPORTOGR");
        }

        public override void Clean()
        {
        }

        public override int MinimumAttributes()
        {
            return (0);
        }

        public override int MaximumAttributes()
        {
            return (0);
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
			return (SplitGridRequirement.None);
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            return (AttributeType.None);
        }

        /// <summary>
        /// With no arguments there is nothing to scan, so a new empty dictionary is returned on
        /// each call.
        /// </summary>
        public override Dictionary<string, List<string>> ScanAttributes(string[] arguments)
        {
            return (new Dictionary<string,List<string>>());
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
        }
        #endregion
    }
}
