/*
 * Runs scenProc configuration scripts. Each line names a processing step followed by its
 * '|'-separated arguments. The class looks the step up in a table built by reflection over the
 * steps assembly and runs it against a shared list of grid cells. A file or a list of strings is
 * first turned into a command list with batch variables substituted. That list is then validated
 * (a quick attribute scan, per-line step checks, SplitGrid ordering and create/export pairing),
 * and only after that processed, with per-step timings logged at the end. The same step table also
 * feeds editor autocompletion and tooltips, and every diagnostic goes out through the
 * EventLogMessages event.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EvviRex.Interfaces.Events;
using Events = EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps;
using EvviRex.scenProc.Steps.Arguments;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.Snippets;

namespace EvviRex.scenProc.Processor
{
    /// <summary>
    /// Registers itself with the event distributor so that a ReloadSteps configuration change
    /// rebuilds the step table; the completion members override the editor's provider base class.
    /// </summary>
    public class SceneryProcessor : AbstractCompletionDataProvider, ISceneryProcessor, ITransmitEventLogMessages, IReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Trimmed, variable-substituted lines of the current script, replaced wholesale by each
        /// ParseCommandList call; an index plus one is the line number passed to validation.
        /// </summary>
        private List<string> _commandList;
        /// <summary>
        /// Step instances keyed by their Name, compared case-sensitively with the default comparer.
        /// One instance serves every line naming that step, which is why each use is followed by
        /// Clean.
        /// </summary>
        private Dictionary<string, ProcStep> _stepDict;
        /// <summary>
        /// Accumulated seconds per step name for the current Process run; a step used on several
        /// lines gets the sum of all its uses.
        /// </summary>
        private Dictionary<string, double> _timeDict;
        private Dictionary<string, string> _batchVariables;
        /// <summary>
        /// May be null; then failures are only written to the event log.
        /// </summary>
        private readonly IErrorReporter _errorReporter;
        public event Events.EventLogMessages? EventLogMessages;
        /// <summary>
        /// Set once ScanAttributes finishes, even if it failed part way; Validate skips its own
        /// quick scan while this is true.
        /// </summary>
        public bool AttributeScanRan { get; set; }

        /// <summary>
        /// Sends one message as a single-element list tagged with this component's source name, and
        /// builds nothing when there are no subscribers. Copying the event to a local first keeps
        /// the null check and the call on the same delegate.
        /// </summary>
        private void RaiseEventLogMessage(string message, EventLogLevel level)
        {
            Events.EventLogMessages? handle = EventLogMessages;
            if (handle == null)
                return;

            List<EventLogMessage> messages =
            [
                new EventLogMessage(message, "SceneryProcessor", DateTime.Now, level, string.Empty)
            ];

            handle(messages);
        }

        /// <summary>
        /// Steps are loaded here because every validation, processing and completion lookup goes
        /// through _stepDict.
        /// </summary>
        public SceneryProcessor(IErrorReporter? errorReporter = null)
        {
            EventDistributor.Instance.RegisterComponent(this);
            InitSteps();
            _batchVariables = new Dictionary<string, string>();
            AttributeScanRan = false;
            _errorReporter = errorReporter;
        }

        /// <summary>
        /// Undoes the registration made in the constructor.
        /// </summary>
        ~SceneryProcessor()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            if (change == ConfigurationChange.ReloadSteps)
                InitSteps();
        }

        /// <summary>
        /// Rebuilds the table from scratch. Every concrete ProcStep subclass in the steps assembly
        /// is created by invoking its first public constructor with an empty argument array, so
        /// that constructor must be parameterless or Invoke throws. Deprecated and Hidden steps are
        /// still kept so that ValidateLine can report them by name. Two steps reporting the same
        /// Name make Add throw.
        /// </summary>
        private void InitSteps()
        {
            _stepDict = new Dictionary<string, ProcStep>();
            Assembly assembly = Assembly.Load(new AssemblyName("EvviRex.scenProc.Steps"));
            Type taskType = typeof(ProcStep);

            foreach (Type type in assembly.GetTypes())
            {
                if (taskType.IsAssignableFrom(type) && type != taskType)
                {
                    ConstructorInfo[] constructors = type.GetConstructors();

                    if (!type.IsAbstract && constructors.Length > 0)
                    {
                        object[] args = new object[] {};
                        ProcStep step = (ProcStep)constructors[0].Invoke(args);
                        // experimental steps are only added when enabled in the settings file
                        if (step.Status == ProcStepStatus.Normal ||
                            step.Status == ProcStepStatus.ToBeDeprecated ||
                            step.Status == ProcStepStatus.Deprecated ||
                            step.Status == ProcStepStatus.Hidden ||
                            (step.Status == ProcStepStatus.Experimental && scenProcDataModelSettings.Default.UseExperimentalSteps))
                        {
                            _stepDict.Add(step.Name, step);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes relative paths inside a script resolve against the script's own folder. A bare
        /// file name gives an empty directory name and leaves the current directory unchanged.
        /// </summary>
        public static void SetWorkingFolder(string filename)
        {
            if (Path.GetDirectoryName(filename)!=string.Empty)
                Directory.SetCurrentDirectory(Path.GetDirectoryName(filename)!);
        }

        /// <summary>
        /// Returns null for an unknown step name; for a known one, the step decides what an
        /// out-of-range index yields.
        /// </summary>
        public StepArgument? GetAttribute(string step, int numAttribute)
        {
            if (_stepDict.ContainsKey(step))
            {
                return _stepDict[step].GetAttribute(numAttribute);
            }
            return null;
        }

        /// <summary>
        /// Only refreshes the attribute summary: the script is parsed and scanned, but nothing is
        /// processed. When lines are supplied, the file serves only to set the working folder. A
        /// missing file does nothing and logs nothing.
        /// </summary>
        public void ScanAttributesFile(string filename, List<string>? commands = null, bool quick = false)
        {
            if (File.Exists(filename))
            {
                filename = Path.GetFullPath(filename);
                SetWorkingFolder(filename);

                if (commands == null)
                {
                    ParseCommandList(filename);
                }
                else
                {
                    ParseCommandList(commands);
                }

                ScanAttributes(quick);
            }
        }

        /// <summary>
        /// Full run: parse, validate, process, then report timings. Resetting AttributeScanRan
        /// first forces Validate to redo a quick attribute scan for this script. If validation
        /// fails, nothing is processed. A step exception is logged, wrapped with the file name for
        /// the error reporter, and the shared state is cleared.
        /// </summary>
        public void ProcessConfig(string filename, List<string>? commands = null)
        {
            AttributeScanRan = false;
            if (File.Exists(filename))
            {
                filename = Path.GetFullPath(filename);
                SetWorkingFolder(filename);

                if (commands == null)
                {
                    ParseCommandList(filename);
                }
                else
                {
                    ParseCommandList(commands);
                }

                if (Validate())
                {
                    try
                    {
                        Process();
                        PrintTimeUsage();
                    }
                    catch (Exception ex)
                    {
                        RaiseEventLogMessage(ex.ToString(), EventLogLevel.Error);
                        Application.DoEvents(); // normaly we should not call this method here, but as long as the processing happens on the same thread as the gui, we're forced to do so
                        if (_errorReporter != null)
                        {
                            FileProcessException fileExceptionWrapper =
                                new FileProcessException(
                                    "An unexpected error occured during running your configuration", ex, filename);
                            _errorReporter.ReportError(fileExceptionWrapper);
                        }
                        ClearAfterProcess();
                    }
                }
            }
            else
            {
                RaiseEventLogMessage("File doesn't exist: " + filename, EventLogLevel.Error);
            }
        }

        private string ScanBatchVariables(string cmd)
        {
            if (!cmd.StartsWith("#"))
            {
                foreach (KeyValuePair<string, string> dictItem in _batchVariables)
                {
                    cmd = cmd.Replace(dictItem.Key, dictItem.Value);
                }
            }
            else
            {
                Regex regex = new Regex("@(.*?)@=");
                Match m = regex.Match(cmd);
                string varName = m.Value;
                if (m.Value!=string.Empty)
                {
                    string varValue = cmd.Substring(cmd.IndexOf(varName) + varName.Length).Trim();
                    AddBatchVariable(varName.Trim('='), varValue);
                }
            }
            return cmd;
        }

        /// <summary>
        /// Trimming happens before substitution, so the # test in ScanBatchVariables sees the first
        /// non-blank character of the line.
        /// </summary>
        private void ParseCommandList(string confFile)
        {
            _commandList = new List<string>();

            using (StreamReader reader = new StreamReader(confFile))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine()!;
                    line = line.Trim();
                    line = ScanBatchVariables(line);
                    _commandList.Add(line);
                }
            }
        }

        /// <summary>
        /// Same handling as the file overload, applied to lines already held in memory.
        /// </summary>
        private void ParseCommandList(List<string> commands)
        {
            _commandList = new List<string>();

            foreach (string command in commands)
            {
                string line = command.Trim();
                line = ScanBatchVariables(line);
                _commandList.Add(line);
            }
        }

        /// <summary>
        /// Checks one line and logs any problem. Comments, %if directives and blank lines return
        /// true without a lookup. The token is the text before the first '|'. Substitution runs
        /// again because the line may come straight from a caller rather than from _commandList; a
        /// repeated variable definition is ignored.
        /// </summary>
        public bool ValidateLine(string cmd, int lineNumber)
        {
            cmd = ScanBatchVariables(cmd);
            if (cmd.StartsWith("#") || cmd.StartsWith("%if") || cmd.Trim().Length == 0)
            {
                return true;
            }
            string[] cmdLineArgs = cmd.Split('|');
            string cmdLineToken = cmdLineArgs[0];
            if (_stepDict.ContainsKey(cmdLineToken))
            {
                // A step loaded while experimental steps were enabled is reported as unknown once
                // the setting is switched off.
                if (_stepDict[cmdLineToken].Status==ProcStepStatus.Experimental && !scenProcDataModelSettings.Default.UseExperimentalSteps)
                {
                    RaiseEventLogMessage($"Failed to find processing step {cmdLineArgs[0]}", EventLogLevel.Error);
                    return false;
                }

                // ToBeDeprecated only warns and validation continues, whereas Deprecated fails the
                // line.
                if (_stepDict[cmdLineToken].Status == ProcStepStatus.ToBeDeprecated)
                {
                    RaiseEventLogMessage($"Step {cmdLineArgs[0]} will be deprecated, please use step {_stepDict[cmdLineToken].DepricatedReplacedBy}", EventLogLevel.Warning);
                }
                else if (_stepDict[cmdLineToken].Status == ProcStepStatus.Deprecated)
                {
                    RaiseEventLogMessage($"Step {cmdLineArgs[0]} is deprecated, please use step {_stepDict[cmdLineToken].DepricatedReplacedBy}", EventLogLevel.Error);
                    return false;
                }
                    

                // Everything after the token becomes the argument array, e.g. "Step|a|b" gives
                // ["a","b"]; a line with no '|' gives an empty array.
                string[] args = new string[cmdLineArgs.Length-1];
                for (int i=1;i<cmdLineArgs.Length;i++)
                {
                    args[i - 1] = cmdLineArgs[i];
                }
                bool valid = _stepDict[cmdLineToken].Validate(args, lineNumber);
                // Clean follows every use because the same instance serves all lines naming this
                // step.
                _stepDict[cmdLineToken].Clean();
                return valid;
            }
            RaiseEventLogMessage($"Failed to find processing step {cmdLineArgs[0]}", EventLogLevel.Error);
            return false;
        }

        /// <summary>
        /// Clears the global attribute summary, then lets each valid step line contribute to it,
        /// passing quick straight to the steps. Invalid lines are logged by ValidateLine and
        /// skipped. Any exception stops the whole scan and is logged and reported, and the flag is
        /// still set afterwards.
        /// </summary>
        private void ScanAttributes(bool quick)
        {
            AttributeSummaryDictionary.Instance.Clear();
            try
            {
                for (int i = 0; i < _commandList.Count; i++)
                {
                    string cmd = _commandList[i];
                    if (ValidateLine(cmd, i + 1))
                    {
                        string[] cmdLineArgs = cmd.Split('|');
                        string cmdLineToken = cmdLineArgs[0];
                        if (_stepDict.ContainsKey(cmdLineToken))
                        {
                            string[] args = new string[cmdLineArgs.Length - 1];
                            for (int j = 1; j < cmdLineArgs.Length; j++)
                            {
                                args[j - 1] = cmdLineArgs[j];
                            }
                            _stepDict[cmdLineArgs[0]].ScanAttributes(args, quick);
                            _stepDict[cmdLineArgs[0]].Clean();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RaiseEventLogMessage(ex.ToString(), EventLogLevel.Error);
                if (_errorReporter != null)
                {
                    ProcessingException preProcessWrapped = new ProcessingException("An unexpected error occured during scanning attributes", ex);
                    _errorReporter.ReportError(preProcessWrapped);
                }
            }
            AttributeScanRan = true;
        }

        /// <summary>
        /// Searches backwards from start inclusive and returns the nearest SplitGrid line at or
        /// before it, or -1; the prefix match is case-sensitive.
        /// </summary>
        private static int FindSplitGridIndex(List<string> cmds, int start)
        {
            for (int i = start; i >= 0; i--)
            {
                if (cmds[i].StartsWith("SplitGrid"))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Same backwards, inclusive search, but for the nearest MergeGrid line.
        /// </summary>
        private static int FindMergeGridIndex(List<string> cmds, int start)
        {
            for (int i = start; i >= 0; i--)
            {
                if (cmds[i].StartsWith("MergeGrid"))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Checks the ordering rule each step declares relative to SplitGrid and logs every
        /// offending line, returning false if any line fails. Lines starting with # and unknown
        /// tokens are ignored here.
        /// </summary>
        public bool ValidateSplitGridPresent(List<string> cmds)
        {
            bool valid = true;
            for (int index = 0; index < cmds.Count; index++)
            {
                string[] cmdLineArgs = cmds[index].Split('|');
                string cmdLineToken = cmdLineArgs[0];
                if (!cmdLineToken.StartsWith("#"))
                {
                    if (_stepDict.ContainsKey(cmdLineToken))
                    {
                        SplitGridRequirement requirement = _stepDict[cmdLineToken].SplitGridRequirement;
                        // Example for After: with lines SplitGrid, MergeGrid, Step, the step at
                        // index 2 finds SplitGrid at 0 and MergeGrid at 1, which lies between
                        // them, so it fails. With SplitGrid, Step, MergeGrid, the step at index 1
                        // finds no earlier MergeGrid (-1) and passes.
                        if (requirement == SplitGridRequirement.After)
                        {
                            int splitGridIndex = FindSplitGridIndex(cmds, index);
                            int mergeGridIndex = FindMergeGridIndex(cmds, index);
                            // this means splitgrid hasn't been called yet, OR mergegrid has been called before with no splitgrid calls after (so the on per cell basis fails and gets caught)
                            if (splitGridIndex == -1 || (mergeGridIndex > splitGridIndex && mergeGridIndex < index))
                            {
                                valid = false;
                                RaiseEventLogMessage(
                                    $"{cmdLineArgs[0]} should only be used after the SplitGrid step", EventLogLevel.Error);
                            }
                        }
                        else if (requirement == SplitGridRequirement.Before)
                        {
                            // For Before, any earlier SplitGrid fails the step, even one already
                            // followed by a MergeGrid. The search starts at index itself, but the
                            // < index test excludes that line.
                            int splitGridIndex = FindSplitGridIndex(cmds, index);
                            if (splitGridIndex != -1 && splitGridIndex < index)
                            {
                                valid = false;
                                RaiseEventLogMessage($"{cmdLineArgs[0]} should only be used before the SplitGrid step", EventLogLevel.Error);
                            }
                        }
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Only warns, so the result never affects validity. Matching is a case-insensitive prefix
        /// test on whole lines, so lines starting with # never match. Lines inside a skipped %if
        /// block still count.
        /// </summary>
        public void ValidateStepPresence(List<string> commandList)
        {
            // some setups of steps/commands require other steps/commands
            // e.g. creating objects requires a step for exporting objects
            bool hasCreateAgnStep = false;
            bool hasExportAgnStep = false;
            bool hasCreateAf2Step = false;
            bool hasExportAf2Step = false;
            bool hasCreateXmlStep = false;
            bool hasCreateMsfsStep = false;
            bool hasExportXmlStep = false;
            bool hasExportMsfsStep = false;

            foreach (string cmd in commandList)
            {
                if (cmd.StartsWith("createagn", StringComparison.OrdinalIgnoreCase))
                {
                    hasCreateAgnStep = true;
                }

                if (cmd.StartsWith("createaf2", StringComparison.OrdinalIgnoreCase))
                {
                    hasCreateAf2Step = true;
                }

                if (cmd.StartsWith("createxml", StringComparison.OrdinalIgnoreCase))
                {
                    hasCreateXmlStep = true;
                }
                
                if (cmd.StartsWith("createmsfs", StringComparison.OrdinalIgnoreCase))
                {
                    hasCreateMsfsStep = true;
                }

                // Create3DBuilding counts as creating XML objects.
                if (cmd.StartsWith("create3dbuilding", StringComparison.OrdinalIgnoreCase))
                {
                    hasCreateXmlStep = true;
                }

                if (cmd.StartsWith("exportagn", StringComparison.OrdinalIgnoreCase))
                {
                    hasExportAgnStep = true;
                }

                // Either ExportTOC or ExportTSC satisfies the AF2 export requirement.
                if (cmd.StartsWith("exporttoc", StringComparison.OrdinalIgnoreCase))
                {
                    hasExportAf2Step = true;
                }

                if (cmd.StartsWith("exporttsc", StringComparison.OrdinalIgnoreCase))
                {
                    hasExportAf2Step = true;
                }

                // Matches only when ExportBGL is immediately followed by the argument separator.
                if (cmd.StartsWith("exportbgl|", StringComparison.OrdinalIgnoreCase))
                {
                    hasExportXmlStep = true;
                }
                
                if (cmd.StartsWith("exportmsfs", StringComparison.OrdinalIgnoreCase))
                {
                    hasExportMsfsStep = true;
                }
            }

            // AGN and AF2 pairs are checked symmetrically, warning about whichever side is
            // missing.
            if (hasCreateAgnStep != hasExportAgnStep)
            {
                if (hasCreateAgnStep)
                {
                    RaiseEventLogMessage("AGN objects are created, but the ExportAGN step to save them is missing.", EventLogLevel.Warning);
                }
                else
                {
                    RaiseEventLogMessage("The ExportAGN step is present, but no AGN objects are created to save.", EventLogLevel.Warning);
                }
            }

            if (hasCreateAf2Step != hasExportAf2Step)
            {
                if (hasCreateAf2Step)
                {
                    RaiseEventLogMessage("AF2 objects are created, but the ExportTOC step to save them is missing.", EventLogLevel.Warning);
                }
                else
                {
                    RaiseEventLogMessage("The ExportTOC step is present, but no AF2 objects are created to save.", EventLogLevel.Warning);
                }
            }

            // XML objects can be saved by either ExportBGL or ExportMSFS, while ExportMSFS accepts
            // either XML or MSFS objects as its source.
            if (hasCreateXmlStep && !(hasExportXmlStep || hasExportMsfsStep))
            {
                RaiseEventLogMessage(
                    "XML objects are created, but the ExportBGL or ExportMSFS step to save them is missing.",
                    EventLogLevel.Warning);
            }
            if (hasExportXmlStep && !hasCreateXmlStep)
            {
                RaiseEventLogMessage("The ExportBGL step is present, but no XML objects are created to save.", EventLogLevel.Warning);
            }

            if (hasCreateMsfsStep && !hasExportMsfsStep)
            {
                RaiseEventLogMessage("MSFS objects are created, but the ExportMSFS step to save them is missing.", EventLogLevel.Warning);
            }

            if (hasExportMsfsStep && !(hasCreateXmlStep||hasCreateMsfsStep))
            {
                RaiseEventLogMessage("The ExportMSFS step is present, but no XML or MSFS objects are created to save.", EventLogLevel.Warning);
            }
        }

        /// <summary>
        /// Runs every check without stopping at the first failure, so all problems are logged in
        /// one pass. The attribute scan comes first unless one has already run since the flag was
        /// last reset.
        /// </summary>
        private bool Validate()
        {
            if (!AttributeScanRan)
            {
                ScanAttributes(true);
            }
            bool valid = true;
            for (int i = 0; i < _commandList.Count; i++)
            {
                string cmd = _commandList[i];
                if (!ValidateLine(cmd, i + 1))
                {
                    valid = false;
                }
            }
            if (!ValidateSplitGridPresent(_commandList))
            {
                valid = false;
            }
            ValidateStepPresence(_commandList);
            return valid;
        }

        /// <summary>
        /// Static because it only touches the global attribute summary; the forced collection
        /// reclaims objects the finished run no longer references.
        /// </summary>
        private static void ClearAfterProcess()
        {
            AttributeSummaryDictionary.Instance.Clear();
            GC.Collect();
        }

        /// <summary>
        /// Executes each command in order against one list of grid cells shared by all steps, so
        /// each step works on what earlier steps left there. Comment and blank lines are skipped,
        /// and unknown steps are logged and skipped. An exception from a step propagates to
        /// ProcessConfig.
        /// </summary>
        private void Process()
        {
            List<GridCell> cells = new List<GridCell>();
            _timeDict = new Dictionary<string, double>();
            // True while inside a %if block whose condition failed. Blocks do not nest: the first
            // %ifend re-enables execution.
            bool ifDirective = false;
            foreach (string cmd in _commandList)
            {
                string[] cmdLineArgs = cmd.Split('|');
                string cmdLineToken = cmdLineArgs[0];
                if (!cmd.StartsWith("#") && cmd.Trim().Length != 0)
                {
                    if (cmd.StartsWith("%if"))
                    {
                        if (cmd == "%ifend")
                        {
                            ifDirective = false;
                        }
                        else
                        {
                            // After substitution, "%if(@0@=foo)" with @0@ set to foo becomes
                            // "%if(foo=foo)" and splits into ["%if","foo","foo"]. Elements are
                            // compared in pairs from index 1, and any equal pair lets the block
                            // run. "%if(bar=foo)" therefore skips lines until %ifend.
                            string[] split = cmd.Split(new[] { '(', ')', '=', '|' },
                                StringSplitOptions.RemoveEmptyEntries);
                            ifDirective = true;
                            for (int i = 1; i < split.Length; i+=2)
                            {
                                if (split[i] == split[i + 1])
                                {
                                    ifDirective = false;
                                }
                            }
                        }
                    }
                    else if (!ifDirective)
                    {
                        if (_stepDict.ContainsKey(cmdLineToken))
                        {
                            // The measured time covers both Process and Clean for this line and is
                            // added to the step's running total.
                            DateTime start = DateTime.Now;
                            string[] args = new string[cmdLineArgs.Length - 1];
                            for (int i = 1; i < cmdLineArgs.Length; i++)
                            {
                                args[i - 1] = cmdLineArgs[i];
                            }
                            _stepDict[cmdLineToken].Process(cells, args);
                            _stepDict[cmdLineToken].Clean();
                            DateTime end = DateTime.Now;

                            if (!_timeDict.ContainsKey(cmdLineToken))
                            {
                                _timeDict.Add(cmdLineToken, 0);
                            }
                            _timeDict[cmdLineToken] += (end - start).TotalSeconds;
                        }
                        else
                        {
                            RaiseEventLogMessage($"Failed to find processing step {cmdLineArgs[0]}", EventLogLevel.Error);
                        }
                    }
                }
            }

            // Cells are cleared individually before the list itself and the global summary are
            // dropped.
            foreach (GridCell cell in cells)
            {
                cell.Clear();
            }

            cells.Clear();
            ClearAfterProcess();
        }

        /// <summary>
        /// Each time is right-aligned in eight characters with two decimals, e.g. 3.14159 prints as
        /// "    3.14 seconds for Step". Entries follow dictionary order, and the total is their
        /// sum.
        /// </summary>
        private void PrintTimeUsage()
        {
            double total = 0.0;
            RaiseEventLogMessage("scenProc finished processing", EventLogLevel.Information);
            foreach (KeyValuePair<string, double> pair in _timeDict)
            {
                RaiseEventLogMessage($"{pair.Value.ToString("0.00"),8} seconds for {pair.Key}", EventLogLevel.Information);
                total += pair.Value;
            }

            RaiseEventLogMessage($"{total.ToString("0.00"),8} seconds total", EventLogLevel.Information);
        }

        public void AddBatchVariable(int num, string batchVar)
        {
            string variableName = $"@{num}@";
            AddBatchVariable(variableName, batchVar);
        }

        /// <summary>
        /// The first definition wins, so values set before parsing override definitions made inside
        /// the script.
        /// </summary>
        private void AddBatchVariable(string key, string value)
        {
            if (!_batchVariables.ContainsKey(key))
            {
                _batchVariables.Add(key, value);
            }
        }

        public void SetBatchVariables(string[] variables)
        {
            for (int i = 0; i < variables.Length; i++)
            {
                string variableName = $"@{i}@";
                AddBatchVariable(variableName, variables[i]);
                RaiseEventLogMessage($"Variable {variableName} Value {variables[i]}", EventLogLevel.Information);
            }
        }

        /// <summary>
        /// A fresh dictionary is needed before new values can be set, since adding never overwrites
        /// an existing key.
        /// </summary>
        public void CleanBatchVariables()
        {
            _batchVariables = new Dictionary<string, string>();
        }

        #region ICompletionDataProvider
        /// <summary>
        /// Returns a new, empty list on every access.
        /// </summary>
        public override ImageList ImageList
        {
            get
            {
                return new();
            }
        }

        /// <summary>
        /// Returns every step that is not Deprecated or Hidden, whatever the file, text area or
        /// typed character. Each sample line gets a second '|' inserted at its first '|', e.g.
        /// "Step|a|b" becomes "Step||a|b", before it is wrapped as a snippet with the step's help
        /// text.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> resultList = new List<ICompletionData>();
            foreach (KeyValuePair<string, ProcStep> pair in _stepDict)
            {
                if (pair.Value.Status != ProcStepStatus.Deprecated && pair.Value.Status != ProcStepStatus.Hidden)
                {
                    string sampleLine = pair.Value.SampleLine();
                    int delimiterIndex = sampleLine.IndexOf("|");
                    if (delimiterIndex != -1)
                    {
                        sampleLine = sampleLine.Insert(delimiterIndex, "|");
                    }
                    resultList.Add(new SnippetCompletionData(new Snippet(pair.Value.Name, sampleLine, pair.Value.HelpText()), 0));
                }
            }
            return resultList.ToArray();
        }

        /// <summary>
        /// Returns an empty string for unknown names, so callers need no null check.
        /// </summary>
        public string GetTooltipText(string stepName)
        {
            if (_stepDict.ContainsKey(stepName))
            {
                return _stepDict[stepName].HelpText();
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
