/*
 * Keeps a dictionary of building extrusion entries for the preferred simulator version. It serves
 * GUID completion, tooltips and the GUID picker menu, while validation checks GUID list syntax
 * only. The constructor fills the dictionary, and a ReloadSteps or FSVersionChanged change refills
 * it.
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
    public class PolyBuildingGuid : StepArgument, IReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Replaced, not cleared, on every refill. It stays empty in no-GUI mode, for MSFS2024, or
        /// when nothing could be read.
        /// </summary>
        Dictionary<string, string> extrusionDict;
        public PolyBuildingGuid(ProcStep step) : base(step, StepArgumentType.PolyBuildingGUID, false) {
            FillExutrsionDict();
        }

        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            if (change == ConfigurationChange.ReloadSteps || change == ConfigurationChange.FSVersionChanged)
                FillExutrsionDict();
        }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateGuidList(value, out errorMessage);
        }

        public void FillExutrsionDict()
        {
            // Assigned before the early returns so that tooltip and completion lookups never meet
            // a null dictionary.
            extrusionDict = new Dictionary<string, string>();
            if (scenProc.DataModel.scenProcDataModelSettings.Default.NoGUIMode)
                return;

            // For MSFS2024 no extrusion source is read at all, so the dictionary stays empty and
            // completion has no entries.
            if (FsUtilsSettingsWrapper.PreferredFsVersion == EvviRex.Utils.FS.FsVersion.MSFS2024)
                return;

            BuildingExtrusions extrusions = new BuildingExtrusions(FsUtilsSettingsWrapper.PreferredFsVersion);
            extrusionDict = extrusions.GetObjectDictionary();

            if (extrusionDict.Count == 0) {
                RaiseEventLogMessage("Failed to read building Extrusions", EventLogLevel.Warning);
            }
            else {
                // FromSPB tells which source the loaded entries came from, so the log message
                // names the .spb file or the .xml file.
                if(extrusions.FromSPB)
                    RaiseEventLogMessage("Read buildings from Extrusions.spb", EventLogLevel.Information);
                else
                    RaiseEventLogMessage("Read buildings from Extrusions.xml", EventLogLevel.Information);
            }
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> completionData = new List<ICompletionData>();

            foreach(KeyValuePair<string, string> kvp in extrusionDict) {
                completionData.Add(new SnippetCompletionData(new Snippet(kvp.Value, kvp.Key, kvp.Value)));
            }

            return completionData.ToArray();
        }

        override public Dictionary<string, string> GetGuidDictionary()
        {
            return extrusionDict;
        }

        override public string GetTooltipText(string argumentValue)
        {
            // The lookup uses the exact argument text as its key, and a miss returns an empty
            // string rather than throwing.
            if (extrusionDict.ContainsKey(argumentValue))
                return extrusionDict[argumentValue];

            return string.Empty;
        }

        public override ContextMenuType GetContextMenuType()
        {
            return ContextMenuType.SelectGUID;
        }
    }
}
