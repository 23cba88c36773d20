/*
 * Defines the abstract base every processing step derives from. A step describes itself with a
 * name, sample line, help text and status, declares how many arguments it takes and the
 * AttributeType at each position, and implements Process over a list of grid cells. Validate uses
 * those declarations to check an argument array before processing. It sends each argument through
 * ValidateArgument to a type-specific check that logs an error and returns false when the value is
 * rejected. Construction registers the instance with EventDistributor, and finalization
 * unregisters it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.ObjectWriter;
using System.IO;
using EvviRex.Utils;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using System.Diagnostics;

namespace EvviRex.scenProc
{
    public abstract class ProcStep : TransmitProgressMessage, TransmitEventLogMessage
    {
        /// <summary>
        /// Each derived step in these files reports None.
        /// </summary>
        public enum SplitGridRequirement { None, Before, After }

        abstract public void Process(List<GridCell> cells, string[] arguments);

        public ProcStep()
        {
            // Registers with the shared EventDistributor; as a base constructor, this runs before
            // any derived constructor body.
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~ProcStep()
        {
            // A finalizer runs only when the garbage collector finalizes the object, so
            // unregistering is not tied to when the step stops being used.
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        abstract public string SampleLine();

        abstract public string DescriptionText();

        abstract public void Clean();

        abstract public string Name();

        /// <summary>
        /// Validate compares the argument count against this inclusive range, and equal values mean
        /// an exact count.
        /// </summary>
        abstract public int MinimumAttributes();
        abstract public int MaximumAttributes();

        /// <summary>
        /// Validate calls this with each index from 0 to the argument count minus one. The type
        /// returned decides which check ValidateArgument applies.
        /// </summary>
        abstract public AttributeType GetAttributeType(int attributeNum);

        abstract public SplitGridRequirement GetSplitGridRequirement();

        /// <summary>
        /// This default suits steps that report no attribute names or values. AddAttribute
        /// overrides it to return the attribute it adds.
        /// </summary>
        virtual public Dictionary<string, List<string>> ScanAttributes(string[] arguments)
        {
            return new Dictionary<string, List<string>>();
        }

        public bool Validate(string[] arguments)
        {
            // A count outside the range fails before any argument is examined. For AddAttribute (3
            // to 4), passing 2 arguments logs "ADDATTRIBUTE requires between 3 and 4 arguments".
            // For ExtrudeLine (exactly 4) the message is "EXTRUDELINE requires 4 arguments".
            if (arguments.Length < MinimumAttributes() || arguments.Length > MaximumAttributes())
            {
                if (MinimumAttributes() == MaximumAttributes())
                {
                    RaiseEventLogMessage(string.Format("{0} requires {1} arguments", Name(), MinimumAttributes()), EventLogLevel.Error);
                }
                else
                {
                    RaiseEventLogMessage(string.Format("{0} requires between {1} and {2} arguments", Name(), MinimumAttributes(), MaximumAttributes()), EventLogLevel.Error);
                }
                return false;
            }
            else
            {
                bool status = true;
                // The loop does not stop at the first bad argument, so one call logs an error for
                // every invalid position.
                for (int i = 0; i < arguments.Length; ++i)
                {
                    bool validateStatus = ValidateArgument(arguments[i], GetAttributeType(i));
                    if (!validateStatus)
                    {
                        status = false;
                    }
                }
                return status;
            }
        }

        private bool ValidateNumber(string value, bool canBeZero)
        {
            double d;
            // double.TryParse without a format provider follows the current culture and leaves d
            // at 0 when parsing fails.
            bool parseSuccess = double.TryParse(value, out d);
            if (!parseSuccess)
            {
                RaiseEventLogMessage(string.Format("Attribute {0} is not a valid number", value), EventLogLevel.Error);
            }

            // A failed parse leaves d at 0. With canBeZero false, an unparsable value therefore
            // logs both the "not a valid number" and the "can not be zero" errors.
            if (d == 0 && !canBeZero)
            {
                RaiseEventLogMessage(string.Format("Attribute {0} can not be zero", value), EventLogLevel.Error);
                return false;
            }
            return parseSuccess;
        }

        private bool ValidateNumberList(string value, int expectedArguments, bool canBeZero)
        {
            // Components are separated by ';'. With expectedArguments 2, "10;20" passes and "10"
            // or "10;20;30" fail on count. "10;0" fails when canBeZero is false.
            string[] numbers = value.Split(new char[] { ';' });
            if (numbers.Length != expectedArguments)
            {
                RaiseEventLogMessage(string.Format("Argument {0} should provide {1} values", value, expectedArguments), EventLogLevel.Error);
                return false;
            }
            for (int i = 0; i < numbers.Length; ++i)
            {
                // The loop stops at the first bad component, so only that one is logged.
                bool numberValid = ValidateNumber(numbers[i], canBeZero);
                if (!numberValid)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over this method instead of into it;
        /// ParseGuid carries the same attribute.
        /// </summary>
        [DebuggerStepThrough]
        private bool ValidateGUID(string value)
        {
            try
            {
                // The result is discarded; only whether ParseGuid throws matters. The catch turns
                // any exception into a logged error and false.
                Guid dummy = ParseGuid(value);
                return true;
            }
            catch
            {
                RaiseEventLogMessage(string.Format("Guid {0} is not valid", value), EventLogLevel.Error);
                return false;
            }
        }

        [DebuggerStepThrough]
        internal Guid ParseGuid(string value)
        {
            // Text containing a hyphen goes straight to the Guid constructor. Other text is first
            // passed through GUIDConverter.FS2004toFSX, and that result is parsed.
            if (value.Contains("-"))
            {
                return new Guid(value);
            }
            return new Guid(GUIDConverter.FS2004toFSX(value));
        }

        private bool ValidateFolder(string value)
        {
            // Surrounding double quotes are trimmed before the directory check.
            string fileName = value.Trim(new char[] { '\"' });
            // "." is rejected even though it names an existing directory.
            if (fileName == "." || !Directory.Exists(fileName))
            {
                RaiseEventLogMessage(string.Format("Directory {0} does not exist", fileName), EventLogLevel.Error);
                return false;
            }
            return true;
        }

        private bool ValidateFilename(string value)
        {
            // Quotes are trimmed here just as in ValidateFolder, before the file check.
            string fileName = value.Trim(new char[] { '\"' });
            if (!File.Exists(fileName))
            {
                RaiseEventLogMessage(string.Format("File {0} does not exist", fileName), EventLogLevel.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This runs the same checks as ValidateFilenameWildcard, but problems are only warnings
        /// and the result is always true. The path may therefore name something that does not exist
        /// yet. No quotes are trimmed in either wildcard check.
        /// </summary>
        private bool ValidateFilenameWildcardMayNotExist(string value)
        {
            string jokerFileName = Path.GetFileName(value);
            // Only the file-name part is tested for '*'. With a wildcard only the containing
            // folder must exist, so "data\*.shp" checks "data".
            if (jokerFileName.Contains("*"))
            {
                string folder = Path.GetDirectoryName(value);
                if (!Directory.Exists(folder))
                {
                    RaiseEventLogMessage("The folder specified does not exist", EventLogLevel.Warning);
                }
            }
            else
            {
                if (!File.Exists(value))
                {
                    RaiseEventLogMessage("File specified does not exist", EventLogLevel.Warning);
                }
            }
            return true;
        }

        private bool ValidateFilenameWildcard(string value)
        {
            string jokerFileName = Path.GetFileName(value);
            if (jokerFileName.Contains("*"))
            {
                string folder = Path.GetDirectoryName(value);
                if (!Directory.Exists(folder))
                {
                    RaiseEventLogMessage("The folder specified does not exist", EventLogLevel.Error);
                    return false;
                }
            }
            else
            {
                if (!File.Exists(value))
                {
                    RaiseEventLogMessage("File specified does not exist", EventLogLevel.Error);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only a bare name is accepted: "roads" passes. "", "out\roads", "roads.bgl" and any value
        /// containing a dot are rejected, each with its own message.
        /// </summary>
        private bool ValidateBaseFilename(string value)
        {
            if (value == "")
            {
                RaiseEventLogMessage(string.Format("Argument {0} is not a valid base filename", value), EventLogLevel.Error);
                return false;
            }
            if (Path.GetDirectoryName(value) != string.Empty)
            {
                RaiseEventLogMessage(string.Format("Argument {0} should not contain path information", value), EventLogLevel.Error);
                return false;
            }
            if (Path.GetExtension(value) != string.Empty || value.Contains("."))
            {
                RaiseEventLogMessage(string.Format("Argument {0} should not contain a file extension", value), EventLogLevel.Error);
                return false;
            }
            return true;
        }

        private bool ValidateGridSize(string value)
        {
            // The literal AGN keyword is accepted as-is. "500;250" is checked as two non-zero
            // numbers and "500" as one non-zero number.
            if (value == "AGN")
            {
                return true;
            }
            else if (value.Contains(";"))
            {
                return ValidateNumberList(value, 2, false);
            }
            else
            {
                return ValidateNumber(value, false);
            }
        }

        private bool ValidateProjection(string value)
        {
            // Besides the NOREPROJ keyword, any text starting with "+proj" passes. The rest of the
            // string is not checked here.
            if (value == "NOREPROJ")
            {
                return true;
            }
            if (value.StartsWith("+proj"))
            {
                return true;
            }
            RaiseEventLogMessage(string.Format("{0} is not a valid projection string", value), EventLogLevel.Error);
            return false;
        }

        private bool ValidateBoundingBox(string value)
        {
            // "*" is accepted on its own. Otherwise four ';'-separated numbers are required, and
            // zeros are allowed.
            if (value == "*")
            {
                return true;
            }

            return ValidateNumberList(value, 4, true);
        }

        private bool ValidateFilter(string value)
        {
            bool validated = true;
            // Rules are ';'-separated, so an empty value or a stray or trailing ';' produces an
            // empty component that is logged and fails. Checking continues for the remaining
            // components.
            string[] filterRules = value.Split(new char[] { ';' });
            foreach (string filterRule in filterRules)
            {
                if (filterRule.Length == 0)
                {
                    validated = false;
                    RaiseEventLogMessage(string.Format("{0} is not a valid filter component", filterRule), EventLogLevel.Error);
                    continue;
                }

                // FilterRule.Parse reads each non-empty component. An attribute of "*" is exempt
                // from the value check below.
                FilterRule rule = FilterRule.Parse(filterRule);
                // A rule on a named attribute with no value is logged as an error and makes the
                // result false.
                if (rule.Attribute != "*")
                {
                    if (rule.Value == null || rule.Value.Length == 0)
                    {
                        validated = false;
                        RaiseEventLogMessage(string.Format("{0} is not a valid filter component", filterRule), EventLogLevel.Error);
                    }
                }
            }
            return validated;
        }

        private bool ValidateBuildingOptions(string value)
        {
            // This and the three option checks after it use Contains, so the keyword only has to
            // appear somewhere in the text. For example, "MAXRATIO=" passes whatever follows it.
            if (value.Contains("MAXRATIO="))
            {
                return true;
            }
            RaiseEventLogMessage(string.Format("{0} is not a valid building option", value), EventLogLevel.Error);
            return false;
        }
        
        private bool ValidateAgnOptions(string value)
        {
            if (value.Contains("CREATEFEATURES") || value.Contains("EXISTINGCELLSONLY"))
            {
                return true;
            }
            RaiseEventLogMessage(string.Format("{0} is not a valid AGN import option", value), EventLogLevel.Error);
            return false;
        }

        private bool ValidateOgrOptions(string value)
        {
            if (value.Contains("DONTPROCESHOLES"))
            {
                return true;
            }
            RaiseEventLogMessage(string.Format("{0} is not a valid OGR import option", value), EventLogLevel.Error);
            return false;
        }

        private bool ValidateExportBglOption(string value)
        {
            if (value.Contains("KEEPXML"))
            {
                return true;
            }
            RaiseEventLogMessage(string.Format("{0} is not a valid BGL export option", value), EventLogLevel.Error);
            return false;
        }

        private bool ValidateExportShpOption(string value)
        {
            // Either keyword anywhere in the text is enough, and both may be present.
            if (value.Contains("APPENDFILES") || value.Contains("ADDSPECIALATTR"))
            {
                return true;
            }
            RaiseEventLogMessage(string.Format("{0} is not a valid SHP export option", value), EventLogLevel.Error);
            return false;
        }

        private bool ValidateAlongLineMode(string value)
        {
            // A value containing SINGLE or CONTINUOUS anywhere passes.
            if (value.Contains("SINGLE") ||
                value.Contains("CONTINUOUS"))
            {
                return true;
            }
            RaiseEventLogMessage(string.Format("{0} is not a valid along line mode", value), EventLogLevel.Error);
            return false;
        }

        public bool ValidateArgument(string value, AttributeType attributeType)
        {
            switch (attributeType)
            {
                case AttributeType.Number:
                    {
                        return ValidateNumber(value, true);
                    }
                case AttributeType.Number2NoZero:
                    {
                        return ValidateNumberList(value, 2, false);
                    }
                case AttributeType.Number2:
                    {
                        return ValidateNumberList(value, 2, true);
                    }
                case AttributeType.Number3:
                    {
                        return ValidateNumberList(value, 3, true);
                    }
                case AttributeType.Number4:
                    {
                        return ValidateNumberList(value, 4, true);
                    }
                // All four GUID kinds share the same parse check.
                case AttributeType.VegetationGUID:
                case AttributeType.LibraryObjectGUID:
                case AttributeType.RoofGUID:
                case AttributeType.PolyBuildingGUID:
                    {
                        return ValidateGUID(value);
                    }
                case AttributeType.Folder:
                    {
                        return ValidateFolder(value);
                    }
                case AttributeType.Filename:
                    {
                        return ValidateFilename(value);
                    }
                case AttributeType.FilenameWildcardMayNotExist:
                    {
                        return ValidateFilenameWildcardMayNotExist(value);
                    }
                case AttributeType.FilenameWildcard:
                    {
                        return ValidateFilenameWildcard(value);
                    }
                case AttributeType.BaseFilename:
                    {
                        return ValidateBaseFilename(value);
                    }
                case AttributeType.GridSize:
                    {
                        return ValidateGridSize(value);
                    }
                case AttributeType.Projection:
                    {
                        return ValidateProjection(value);
                    }
                case AttributeType.BoundingBox:
                    {
                        return ValidateBoundingBox(value);
                    }
                case AttributeType.FSVersion:
                    {
                        return ValidateFSVersion(value);
                    }
                case AttributeType.BuildingOptions:
                    {
                        return ValidateBuildingOptions(value);
                    }
                case AttributeType.AgnOptions:
                    {
                        return ValidateAgnOptions(value);
                    }
                case AttributeType.ImportOgrOptions:
                    {
                        return ValidateOgrOptions(value);
                    }
                case AttributeType.Filter:
                    {
                        return ValidateFilter(value);
                    }
                case AttributeType.AddAttributeOptions:
                    {
                        return ValidateAddAttributeOption(value);
                    }
                case AttributeType.SubtractFeaturesOptions:
                    {
                        return ValidateSubtractFeaturesOption(value);
                    }
                case AttributeType.XMLObjectOptions:
                    {
                        return ValidateXMLObjectOption(value);
                    }
                case AttributeType.ExportBglOptions:
                    {
                        return ValidateExportBglOption(value);
                    }
                case AttributeType.ExportShpOptions:
                    {
                        return ValidateExportShpOption(value);
                    }
                case AttributeType.AlongLineMode:
                    {
                        return ValidateAlongLineMode(value);
                    }
                // Types with no case here, such as String and None, are accepted without any
                // check.
                default:
                    return true;
            }
        }

        private bool ValidateAddAttributeOption(string value)
        {
            // Unlike the Contains-based option checks, this one needs an exact match.
            if (value == "APPENDVALUE")
            {
                return true;
            }
            RaiseEventLogMessage(string.Format("{0} is not a valid add attribute option", value), EventLogLevel.Error);
            return false;
        }

        private bool ValidateSubtractFeaturesOption(string value)
        {
            if (value == "MINAREAPOLY")
            {
                return true;
            }
            RaiseEventLogMessage(string.Format("{0} is not a valid subtract features option", value), EventLogLevel.Error);
            return false;
        }

        private bool ValidateXMLObjectOption(string value)
        {
            // Each ';'-separated option must be exactly one of the six names. "NOFOG;NOSHADOW"
            // passes, while "NOFOG;" fails on its empty last component and stops the loop.
            string[] options = value.Split(new char[] { ';' });
            foreach (string option in options)
            {
                if (option == "NOAUTOGENSUPPRESSION" ||
                    option == "NOCRASH" ||
                    option == "NOSHADOW" ||
                    option == "NOFOG" ||
                    option == "NOZTEST" ||
                    option == "NOZWRITE")
                {
                    continue;
                }
                RaiseEventLogMessage(string.Format("{0} is not a valid XML object option", option), EventLogLevel.Error);
                return false;
            }
            return true;
        }

        private bool ValidateFSVersion(string value)
        {
            // This is an exact, case-sensitive match against three version strings.
            if (value == "FSX" ||
                value == "FS2004" ||
                value == "P3D v2")
            {
                return true;
            }
            RaiseEventLogMessage(string.Format("{0} is not a valid FS version", value), EventLogLevel.Error);
            return false;
        }

        internal string StripQuotes(string value)
        {
            // Only leading and trailing double quotes are removed; quotes inside the value stay.
            return value.Trim(new char[] { '\"' });
        }

        #region User Notification

        public string HelpText()
        {
            // The sample line comes first, followed by the description on the next line.
            return SampleLine() + Environment.NewLine + DescriptionText();
        }

        public event ProgressMessage ProgressMessage;
        internal void RaiseProgressMessage(double progress, string action)
        {
            // With no subscribers, the progress report is dropped.
            if (ProgressMessage != null)
                ProgressMessage(progress, action);
        }

        public event EventLogMessage EventLogMessage;
        internal void RaiseEventLogMessage(string message, EventLogLevel level)
        {
            // Every log entry carries the step's Name() as its source and the local time of the
            // call.
            if (EventLogMessage != null)
                EventLogMessage(message, Name(), DateTime.Now, level);
        }

        #endregion User Notification

        /// <summary>
        /// AssignUuid returns Deprecated and names its replacement through DepricatedReplacedBy.
        /// The other steps in these files return Normal and an empty string.
        /// </summary>
        public abstract ProcStepStatus Status();

        public abstract string DepricatedReplacedBy();
    }
}
