/*
 * Backs the bridge vector placement argument with a dictionary whose keys are argument values and
 * whose values are display text. The dictionary supplies completion entries, tooltips and the GUID
 * picker. It is built in the constructor and rebuilt on ReloadSteps or FSVersionChanged
 * notifications. Validation is a plain GUID check that does not look the value up in the
 * dictionary.
 */
using EvviRex.AutogenConfiguration;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils.FS;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.Snippets;
using System.Collections.Generic;
using System.Linq;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class XmlBridgeVectorPlacement : StepArgument, IReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Always reassigned to a new empty dictionary at the start of FillDictionary, so it is
        /// non-null after construction. It stays empty when running without a GUI or when FS2004 is
        /// the preferred version.
        /// </summary>
        private Dictionary<string, string> vectorPlacementDict;


        #region Constructor


        public XmlBridgeVectorPlacement(ProcStep step) : base(step, StepArgumentType.XMLBridgeVectorPlacement, true)
        {

            FillDictionary();

        }


        #endregion Constructor


        #region Public methods


        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {

            // Object configuration and simulator version changes reload the list; other change
            // kinds keep the current dictionary.
            if (change == ConfigurationChange.ReloadSteps || change == ConfigurationChange.FSVersionChanged)
            {
                FillDictionary();
            }

        }

        /// <summary>
        /// The result depends only on the GUID form of the value, not on whether that GUID is among
        /// the loaded placements.
        /// </summary>
        public override ValidationState Validate(string value, out string errorMessage)
        {

            return ValidateGuid(value, out errorMessage);

        }

        #endregion Public methods


        #region Private methods


        /// <summary>
        /// Assigning a new dictionary instead of clearing the old one means callers holding the
        /// previous GetGuidDictionary result keep the pre-reload entries.
        /// </summary>
        private void FillDictionary()
        {

            vectorPlacementDict = new Dictionary<string, string>();

            if (scenProcDataModelSettings.Default.NoGUIMode == true)
            {

                return;

            }

            if (FsUtilsSettingsWrapper.PreferredFsVersion != EvviRex.Utils.FS.FsVersion.FS2004)
            {

                BridgeVectorPlacement bridgeVectorPlacementDataModel = new BridgeVectorPlacement(FsUtilsSettingsWrapper.PreferredFsVersion);

                vectorPlacementDict = bridgeVectorPlacementDataModel.GetObjectDictionary();

                // A count of zero is treated as a failed read. The empty dictionary stays in
                // place, so completions and tooltips yield nothing until a later reload succeeds.
                if (vectorPlacementDict.Count == 0)
                {

                    RaiseEventLogMessage("Failed to read bridge vector placement", EventLogLevel.Error);

                    return;

                }

                // FromSPB decides only which of the two log messages is raised; the dictionary
                // contents are the same either way.
                if (bridgeVectorPlacementDataModel.FromSPB == true)
                {

                    RaiseEventLogMessage("Read bridge vector placements from Extrusions.spb", EventLogLevel.Information);

                    return;

                }

                RaiseEventLogMessage("Read brdige vector placements from Extrusions.xml", EventLogLevel.Information);

            }

        }


        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {

            List<ICompletionData> completionDataList = new List<ICompletionData>();

            // The typed character and file name are not used, so every loaded placement is
            // offered, in dictionary enumeration order.
            foreach (KeyValuePair<string, string> vectorPlacementKeyValuePair in vectorPlacementDict)
            {

                completionDataList.Add(new SnippetCompletionData(new Snippet(vectorPlacementKeyValuePair.Value, vectorPlacementKeyValuePair.Key, vectorPlacementKeyValuePair.Value), 0));

            }

            return completionDataList.ToArray();

        }

        public override Dictionary<string, string> GetGuidDictionary()
        {

            return vectorPlacementDict;

        }

        public override string GetTooltipText(string argumentValue)
        {

            // Checking ContainsKey first avoids the KeyNotFoundException the indexer throws for an
            // unknown value. A null value still makes ContainsKey throw ArgumentNullException.
            if (vectorPlacementDict.ContainsKey(argumentValue) == true)
            {

                return vectorPlacementDict[argumentValue];

            }

            return string.Empty;

        }

        public override ContextMenuType GetContextMenuType()
        {

            return ContextMenuType.SelectGUID;

        }


        #endregion Private methods

    }

}
