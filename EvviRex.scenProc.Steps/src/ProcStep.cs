using EvviRex.Interfaces.Events;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Text;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// A processing step is, in principle, a single action that modifies an autogeneration preparation context. Each step represents a command from the autogeneration preparation language.
    /// The language is designed to allow the definition of workflows that are used to modify various layers of information in order to create logic read by the autogeneration tool.
    /// 
    /// Each step handles its actions on an computational grid (<see cref="EvviRex.scenProc.DataModel.GridCell"/>). Grid cells are independent of each other and their actions cannot affect each other.
    /// </summary>
    public abstract class ProcStep : ITransmitProgressMessage, ITransmitEventLogMessages
    {
        /// <summary>
        /// Definitions are kept in the order they were added, so index i describes the i-th
        /// argument of a step line.
        /// </summary>
        private readonly List<StepArgument> argumentDefs;

        /// <summary>
        /// Each step registers itself with the event distributor when it is built; the finalizer
        /// undoes this.
        /// </summary>
        protected ProcStep(string name, string purpose, int[] numberAllowedAttributes, SplitGridRequirement splitGridRequirement = SplitGridRequirement.None, ProcStepStatus status = ProcStepStatus.Normal, string depricatedReplacedBy = "None")
        {
            EventDistributor.Instance.RegisterComponent(this);
            argumentDefs = new List<StepArgument>();
            Name = name;
            Purpose = purpose;
            Status = status;
            DepricatedReplacedBy = depricatedReplacedBy;
            SplitGridRequirement = splitGridRequirement;
            NumberAllowedAttributes = numberAllowedAttributes;
        }

        ~ProcStep()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        public string Name { get; }
        public string Purpose { get; }

        public ProcStepStatus Status { get; }

        public string DepricatedReplacedBy { get; }

        public SplitGridRequirement SplitGridRequirement { get; }

        /// <summary>
        /// Every count of arguments a step line may have. Validate rejects any other count before
        /// checking individual arguments.
        /// </summary>
        public int[] NumberAllowedAttributes { get; }

        public abstract void Process(List<EvviRex.scenProc.DataModel.GridCell> cells, string[] arguments);

        public virtual void Clean()
        {
        }

        public StepArgument GetAttribute(int argumentIndex)
        {
            // A negative index is not caught here and makes the list throw; only indices past the
            // end give null.
            if (argumentIndex >= argumentDefs.Count)
            {
                return null;
            }

            return argumentDefs[argumentIndex];
        }
        public StepArgumentType GetAttributeType(int argumentIndex)
        {
            if (argumentIndex >= argumentDefs.Count)
            {
                return StepArgumentType.None;
            }

            return argumentDefs[argumentIndex].ArgumentType;
        }

        /// <summary>
        /// Builds the step name followed by each sample argument, separated by '|', e.g.
        /// "RemoveAttribute|names".
        /// </summary>
        public string SampleLine()
        {
            string result = Name;

            foreach (StepArgument arg in argumentDefs)
            {
                result += "|" + arg.SampleName;
            }

            return result;
        }

        public string HelpText()
        {
            string result = SampleLine();

            result += Environment.NewLine + "Purpose:" + Environment.NewLine + Purpose + Environment.NewLine;

            if (argumentDefs.Count > 0)
            {
                result += Environment.NewLine + "Arguments:";
            }

            int i = 1;
            foreach (StepArgument arg in argumentDefs)
            {
                result += Environment.NewLine + i + ") " + arg.Description + arg.GetTypeDescription();
                i++;
            }

            // The whole help text is wrapped so that no line passes 80 characters where a space
            // allows a break.
            return LimitStringLength(result, 80);
        }

        /// <summary>
        /// Format to limit the line length in the helptect to 80 characters, hardcoded because requiring a terminal with 80 characters width seems reasonable.
        /// </summary>
        /// <param name="text">Input text</param>
        /// <param name="maxLen">Desired maximum line length</param>
        /// <returns>Formatted input text with lines limited to maxLen></returns>
        private static string LimitStringLength(string text, int maxLen)
        {
            string line = string.Empty;
            string[] words = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            foreach (string word in words)
            {
                // Lines shorter than maxLen are copied as they are. A line of exactly maxLen goes
                // through the loop, which leaves it whole.
                if (word.Length < maxLen)
                {
                    line += word + Environment.NewLine;
                    continue;
                }

                string temp = word;
                while (temp.Length > maxLen)
                {
                    // This looks for the last space at or before index maxLen. A word longer than
                    // maxLen with no earlier space gives -1 (or 0 for the leading space), and the
                    // rest of the line is then kept unbroken.
                    int pos = temp.LastIndexOf(' ', maxLen);
                    if (pos <= 0)
                    {
                        break;
                    }

                    line += temp.Substring(0, pos) + Environment.NewLine;
                    // The space is kept at the start of the remainder, so each continuation line
                    // begins with a space.
                    temp = temp.Substring(pos);
                }

                line += temp + Environment.NewLine;
            }

            return line;
        }

        #region utility functions specific to steps

        /// <summary>
        /// "RND1" means 0..1 and "RND360" means 0..360. Otherwise the form is "RND(x)" or
        /// "RND(x,y)", and Substring(4) drops the "RND(" prefix.
        /// </summary>
        public static double GetMaximumRandomValue(string argument)
        {
            if (argument == "RND1")
            {
                return 1.0;
            }

            if (argument == "RND360")
            {
                return 360.0;
            }

            string randomNumberString = argument.Substring(4).Trim(')');

            if (randomNumberString.Contains(","))
            {
                // With "RND(x,y)" the maximum is y, e.g. "RND(2,5)" gives 5.
                return Converter.ToDouble(randomNumberString.Split(',')[1]);
            }
            // With a single bound "RND(x)" the maximum is x, so GetRandomValue spreads the result
            // evenly over 0..x.
            return Convert.ToDouble(randomNumberString);
        }

        public static double GetMinimumRandomValue(string argument)
        {
            if (argument == "RND1")
            {
                return 0.0;
            }

            if (argument == "RND360")
            {
                return 0.0;
            }

            // Same parsing as GetMaximumRandomValue. For "RND(x)" the minimum is 0.
            string randomNumberString = argument.Substring(4).Trim(')');

            if (randomNumberString.Contains(","))
            {
                return Converter.ToDouble(randomNumberString.Split(',')[0]);
            }

            return 0.0;
        }

        public double GetRandomValue(string argument)
        {
            double min = GetMinimumRandomValue(argument);
            double max = GetMaximumRandomValue(argument);

            // For "RND(2,5)" with NextDouble 0.5 this gives 2 + 3 * 0.5 = 3.5.
            return min + ((max - min) * RandomHelper.Instance.NextDouble());
        }



        #endregion

        #region Check arguments

        public void AddArgumentDefinition(StepArgumentType type, string sample, string description)
        {
            argumentDefs.Add(StepArgumentFactory.CreateStepArgument(this, type, sample, description));
        }

        public virtual void ScanAttributes(string[] arguments, bool quick)
        {
        }

        private string PrintNumberAllowedAttributes()
        {
            StringBuilder sb = new StringBuilder();
            int count = NumberAllowedAttributes.Length;
            for (int i = 0; i < count; i++)
            {
                if (i > 0 && i != count - 1)
                {
                    sb.Append(", ");
                }
                else if (i > 0 && i == count - 1)
                {
                    sb.Append(" or ");
                }
                sb.Append(NumberAllowedAttributes[i]);
            }

            return sb.ToString();
        }
        public bool Validate(string[] arguments, int lineNumber = 0)
        {
            // The count check comes first because the loop below indexes argumentDefs by argument
            // position.
            if (!NumberAllowedAttributes.Contains(arguments.Length))
            {
                RaiseEventLogMessage($"Line {lineNumber}: {Name} requires {PrintNumberAllowedAttributes()} arguments", EventLogLevel.Error);
                return false;
            }

            bool isValid = true;

            // Every argument is checked even after an error, so all problems on the line are
            // reported together.
            for (int i = 0; i < arguments.Length; i++)
            {
                ValidationState state = argumentDefs[i].Validate(arguments[i], out string message);
                if (state == ValidationState.Warning)
                {
                    RaiseEventLogMessage($"Line {lineNumber}: {message}", EventLogLevel.Warning);
                }
                else if (state == ValidationState.Error)
                {
                    RaiseEventLogMessage($"Line {lineNumber}: {message}", EventLogLevel.Error);
                    isValid = false;
                }

            }

            return isValid;
        }

        #endregion

        #region static processing functions

        public static string StripQuotes(string value)
        {
            // Removes any number of leading and trailing double quotes, not just a matching pair.
            return value.Trim('"');
        }

        #endregion

        #region Tansmit messages

        public event ProgressMessage ProgressMessage;
        public event EventLogMessages EventLogMessages;

        /// <summary>
        /// Raise the progress message event.
        /// </summary>
        /// <param name="progress">Current progress in the range of 0.0 and 1.0.</param>
        /// <param name="action">Description of the current progress</param>
        public void RaiseProgressMessage(double progress, string action)
        {
            if (ProgressMessage != null)
            {
                ProgressMessage(progress, action);
            }
        }

        /// <summary>
        /// Raise the event log message event.
        /// </summary>
        /// <param name="message">Log message</param>
        /// <param name="level"><see cref="EventLogLevel">Log level></param>
        public void RaiseEventLogMessage(string message, EventLogLevel level = EventLogLevel.Information)
        {
            if (EventLogMessages == null)
            {
                return;
            }

            // A single message is sent as a one-element list, tagged with the step name as its
            // source.
            EventLogMessages.Invoke(new List<EventLogMessage>([new EventLogMessage(message, Name, DateTime.Now, level, string.Empty)]));
        }

        #endregion

        #region file handling

        /// <summary>
        /// From an argument type fileName<,filter> create the list of actual files.
        /// </summary>
        /// <param name="fileArg"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<string> GenerateFilesList(string fileArg)
        {
            string fileArgTrimmed = ProcStep.StripQuotes(fileArg);
            string filename = System.IO.Path.GetFileName(fileArgTrimmed);
            System.Collections.Generic.List<string> fileNames = new System.Collections.Generic.List<string>();
            // Only the file name part may hold a wildcard; a '*' in the directory part is passed
            // on unexpanded.
            if (filename.Contains('*'))
            {
                string? directoryPath = System.IO.Path.GetDirectoryName(fileArgTrimmed);
                // GetDirectoryName returns an empty string for a bare file name, which
                // Directory.GetFiles would reject.
                if (directoryPath == string.Empty)
                {
                    // we are probably in the current working directory. Just to be sure we add a '.' that indicates the current directory.
                    directoryPath = ".";
                }
                foreach (string file in System.IO.Directory.GetFiles(directoryPath, filename))
                {
                    fileNames.Add(file);
                }
            }
            else
            {
                // Without a wildcard the path is returned as given, whether or not the file
                // exists.
                fileNames.Add(fileArgTrimmed);
            }
            return fileNames;
        }

        #endregion
    }
}
