/*
 * Defines an import step named IMPORTSHP that reports itself as Deprecated and gives IMPORTOGR as
 * its replacement. It takes no attributes and needs no grid splitting. Process has an empty body
 * and makes no change to the cells, and ScanAttributes returns an empty attribute map.
 */
using System.Collections.Generic;

namespace EvviRex.scenProc
{
    public class ImportSHP : GenericImporter
    {
        public override string Name()
        {
            return "IMPORTSHP";
        }

        public override string SampleLine()
        {
            return "IMPORTSHP";
        }

        public override string DescriptionText()
        {
            return string.Empty;
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Deprecated;
        }

        /// <summary>
        /// The returned name is the step to use in place of this one.
        /// </summary>
        public override string DepricatedReplacedBy()
        {
            return "IMPORTOGR";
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
            return 0;
        }

        public override ProcStep.SplitGridRequirement GetSplitGridRequirement()
        {
            return ProcStep.SplitGridRequirement.None;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            return AttributeType.None;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
        }

        /// <summary>
        /// Returns a new empty dictionary on each call, so callers find no attribute names or
        /// values to list.
        /// </summary>
        public override Dictionary<string, List<string>> ScanAttributes(string[] arguments)
        {
            return new Dictionary<string, List<string>>();
        }
    }
}
