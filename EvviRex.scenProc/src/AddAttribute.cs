/*
 * Defines the ADDATTRIBUTE step, which writes one named attribute onto every feature that passes a
 * filter in each grid cell. ProcStep.Validate checks the arguments using MinimumAttributes,
 * MaximumAttributes and GetAttributeType. ScanAttributes reports the name and value the step will
 * add. Process then walks the cells in parallel and, for each feature, writes a random number, a
 * fresh GUID or the literal value, then logs how many features it touched.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.Utils;
using EvviRex.Interfaces;

namespace EvviRex.scenProc
{
    class AddAttribute : ProcStep
    {
        public override string Name()
        {
            return "ADDATTRIBUTE";
        }

        public override string SampleLine()
        {
            return "ADDATTRIBUTE|filter|category|value|options";
        }

        public override string DescriptionText()
        {
            return @"Add a new attribute to all features matching the filter,
with the given category and value. For value three values that
have a special meaning:
  RND1:    adds a random value between 0.0 and 1.0
  RND360:  adds a random value between 0.0 and 360.0
  NEWGUID: generates a new random guid as attribute value
The last argument are additional options. Possible values are:
  APPENDVALUE: When the attribute already exists the value is not
               replaced, but the new value is appended to the
               existing one";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override string DepricatedReplacedBy()
        {
            return string.Empty;
        }

        public override void Clean()
        {
            // no internal state
        }

        public override int MinimumAttributes()
        {
            // Filter, name and value are required and the option argument may be left off, so the
            // accepted range is 3 to 4.
            return 3;
        }

        public override int MaximumAttributes()
        {
            return 4;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.None;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return AttributeType.Filter;
                case 1:
                    return AttributeType.String;
                case 2:
                    return AttributeType.String;
                case 3:
                    // ValidateAddAttributeOption checks this position and accepts only the exact
                    // text APPENDVALUE.
                    return AttributeType.AddAttributeOptions;
            }
            // Any index past 3 falls here, and ValidateArgument's default branch accepts None.
            return AttributeType.None;
        }

        public override Dictionary<string, List<string>> ScanAttributes(string[] arguments)
        {
            Dictionary<string, List<string>> attributeValues = new Dictionary<string, List<string>>();
            // Indexes 1 and 2 exist once Validate has passed, because at least three arguments are
            // then present.
            string name = arguments[1];
            string value = arguments[2];
            // The result is one entry mapping the attribute name to a one-item list holding the
            // raw value argument. RND1, RND360 and NEWGUID are therefore reported as those
            // keywords, not as generated values.
            attributeValues.Add(name, new List<string>());
            attributeValues[name].Add(value);
            return attributeValues;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            string name = arguments[1];
            string value = arguments[2];
            // unique is the third argument to BaseFeature.AddAttribute. It is false only when a
            // fourth argument is present and is exactly APPENDVALUE.
            bool unique = true;

            if (arguments.Length > 3 && arguments[3] == "APPENDVALUE")
            {
                unique = false;
            }

            RaiseEventLogMessage(string.Format("Adding attribute {0} with value {1} to features {2}", name, value, filter), EventLogLevel.Info);

            int count = 0;
            int curCell = 0;
            int numCells = cells.Count;
            Parallel.ForEach(cells, cell =>
            {
                List<BaseFeature> filteredFeatures = cell.FilteredFeatures(filter);
                foreach (BaseFeature bf in filteredFeatures)
                {
                    // The keyword is tested per feature, so each matching feature gets its own
                    // random number or GUID rather than one shared value.
                    if (value == "RND1")
                    {
                        bf.AddAttribute(name, RandomHelper.Instance.NextDouble().ToString(), unique);
                    }
                    else if (value == "RND360")
                    {
                        // NextDouble is scaled by 360, so a draw of 0.25 gives 90.
                        bf.AddAttribute(name, (360.0 * RandomHelper.Instance.NextDouble()).ToString(), unique);
                    }
                    else if (value == "NEWGUID")
                    {
                        // The doubled braces in the format string are escapes, so the stored text
                        // is the GUID wrapped in single braces. This branch calls the two-argument
                        // overload, without the unique flag.
                        bf.AddAttribute(name, string.Format("{{{0}}}", Guid.NewGuid()));
                    }
                    else
                    {
                        bf.AddAttribute(name, value, unique);
                    }
                    // This counts features, not cells, and Interlocked keeps the shared total
                    // correct across the parallel cell loop.
                    Interlocked.Increment(ref count);
                }
                // curCell is read before it is incremented. With 4 cells handled one after
                // another, the reports would be 0, 0.25, 0.5 and 0.75.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Adding attribute");
                curCell++;
            });

            RaiseEventLogMessage(string.Format("Added attribute to {0} features", count), EventLogLevel.Info);
        }
    }
}
