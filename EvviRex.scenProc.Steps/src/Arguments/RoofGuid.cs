/*
 * Holds a roof GUID step argument whose dictionary from RoofDescriptions is built in the
 * constructor and rebuilt after a steps reload or simulator version change. That one dictionary
 * then serves completion, tooltips and the GUID selection menu, while validation only checks the
 * GUID list format.
 */
using System.Collections.Generic;

using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.Snippets;

using EvviRex.Interfaces.Events;
using EvviRex.AutogenConfiguration;
using EvviRex.Utils.FS;


namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Roof GUID list, with completion and tooltips taken from RoofDescriptions.
    /// </summary>
    public class RoofGuid : StepArgument, IReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Keys are matched against argument values for tooltips, and values are what completion
        /// inserts.
        /// </summary>
        Dictionary<string, string> roofDictionary;

        public RoofGuid(ProcStep step) : base(step, StepArgumentType.RoofGUID, true) 
        {
            // Filling here gives completion and tooltips data before any reload event arrives.
            FillDictionary();
        }

        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            // Other change kinds keep the current dictionary.
            if (change == ConfigurationChange.ReloadSteps || change == ConfigurationChange.FSVersionChanged)
                FillDictionary();
        }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateGuidList(value, out errorMessage);
        }

        /// <summary>
        /// The dictionary is always replaced, so it is empty but not null when loading is skipped
        /// in no-GUI mode or for Fs2024.
        /// </summary>
        private void FillDictionary()
        {
            roofDictionary = new Dictionary<string, string>();
            if (scenProc.DataModel.scenProcDataModelSettings.Default.NoGUIMode)
                return;

            // With Fs2024 the dictionary stays empty, so completion yields an empty array and
            // every tooltip is an empty string.
            if (FsUtilsSettingsWrapper.PreferredFsVersion == EvviRex.Utils.FS.FsVersion.MSFS2024)
                return;

            RoofDescriptions roofDescriptions = new RoofDescriptions(FsUtilsSettingsWrapper.PreferredFsVersion);
            // Swaps the fresh empty instance for the loaded one.
            roofDictionary = roofDescriptions.GetObjectDictionary();

            // An empty result is reported as a read failure.
            if (roofDictionary.Count == 0) {
                RaiseEventLogMessage("Failed to read RoofDescriptions", EventLogLevel.Warning);
            }
            else {
                // FromSPB only changes the log message.
                if(roofDescriptions.FromSPB)
                    RaiseEventLogMessage("Read RoofDescriptions.spb", EventLogLevel.Information);
                else
                    RaiseEventLogMessage("Read RoofDescriptions.xml", EventLogLevel.Information);
            }
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> completionData = new List<ICompletionData>();

            foreach(KeyValuePair<string, string> kvp in roofDictionary) {
                // The value becomes the snippet text and expansion, and the key becomes its
                // description.
                completionData.Add(new SnippetCompletionData(new Snippet(kvp.Value, kvp.Key, kvp.Value)));
            }

            return completionData.ToArray();
        }

        override public Dictionary<string, string> GetGuidDictionary()
        {
            // Returns the field itself, so a later refill gives callers a new instance while
            // earlier references keep the old one.
            return roofDictionary;
        }

        override public string GetTooltipText(string argumentValue)
        {
            // A value that is not a key yields an empty tooltip instead of an exception.
            if (roofDictionary.ContainsKey(argumentValue))
                return roofDictionary[argumentValue];

            return string.Empty;
        }

        public override ContextMenuType GetContextMenuType()
        {
            return ContextMenuType.SelectGUID;
        }
    }
}
