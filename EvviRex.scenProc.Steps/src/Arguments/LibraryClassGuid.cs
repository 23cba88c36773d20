/*
 * Keeps a dictionary of library object entries read from Default.xml for the preferred simulator
 * version. It feeds GUID completion, tooltips and the GUID picker context menu, while validation
 * only checks GUID list syntax. The constructor fills the dictionary, and a matching configuration
 * reload refills it by replacing the whole instance.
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
    public class LibraryClassGuid : StepArgument, IReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Not null after construction. It is empty in no-GUI mode or when the read finds nothing,
        /// and tooltips match its keys against the raw argument text.
        /// </summary>
        Dictionary<string, string> objectClassDict;
        public LibraryClassGuid(ProcStep step) : base(step, StepArgumentType.LibraryClassGUID, true) {
            FillDictionary();
        }

        /// <summary>
        /// A full Reload or a simulator version change rebuilds the dictionary; other change kinds
        /// leave it unchanged.
        /// </summary>
        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            if (change == ConfigurationChange.ReloadSteps || change == ConfigurationChange.FSVersionChanged)
                FillDictionary();
        }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateGuidList(value, out errorMessage);
        }

        private void FillDictionary()
        {
            // The new empty dictionary is assigned before the no-GUI exit, so that mode still
            // leaves an empty but usable dictionary.
            objectClassDict = new Dictionary<string, string>();
            if (scenProc.DataModel.scenProcDataModelSettings.Default.NoGUIMode)
                return;

            DefaultXml defaultConfig = new DefaultXml(FsUtilsSettingsWrapper.PreferredFsVersion);
            objectClassDict = defaultConfig.GetObjectDictionary();

            // An empty result is the only failure signal here, and it is logged as a warning
            // rather than thrown.
            if (objectClassDict.Count == 0) {
                RaiseEventLogMessage("Failed to read Default.xml", EventLogLevel.Warning);
            }
            else {
                RaiseEventLogMessage("Read Default.xml", EventLogLevel.Information);
            }
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> completionData = new List<ICompletionData>();

            foreach(KeyValuePair<string, string> kvp in objectClassDict) {
                completionData.Add(new SnippetCompletionData(new Snippet(kvp.Value, kvp.Key, kvp.Value)));
            }

            return completionData.ToArray();
        }

        override public Dictionary<string, string> GetGuidDictionary()
        {
            // Hands out the field itself, so a caller holding a reference from before a reload
            // keeps the old dictionary.
            return objectClassDict;
        }

        override public string GetTooltipText(string argumentValue)
        {
            if (objectClassDict.ContainsKey(argumentValue))
                return objectClassDict[argumentValue];

            return string.Empty;
        }

        public override ContextMenuType GetContextMenuType()
        {
            return ContextMenuType.SelectGUID;
        }
    }
}
