/*
 * Backs the bridge material argument with a dictionary whose keys are argument values and whose
 * values are display text. That dictionary feeds completion entries, tooltips and the GUID picker.
 * FillDictionary builds it on construction and rebuilds it when a ReloadSteps or FSVersionChanged
 * change arrives, and every reader uses whichever dictionary was built last. Validate checks
 * values only as GUIDs and does not look at the dictionary.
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
    public class XmlBridgeMaterial : StepArgument, IReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// FillDictionary assigns a fresh empty dictionary before any early return, so the field is
        /// never null after construction. It stays empty in no-GUI mode and when FS2004 is
        /// preferred.
        /// </summary>
        private Dictionary<string, string> materialDictionary;


        #region Constructor


        public XmlBridgeMaterial(ProcStep step) : base(step, StepArgumentType.XMLBridgeMaterial, true)
        {

            FillDictionary();

        }


        #endregion Constructor


        #region Public methods


        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {

            // Object configuration and simulator version changes reload the list; other change
            // kinds leave the current dictionary in place.
            if (change == ConfigurationChange.ReloadSteps || change == ConfigurationChange.FSVersionChanged)
            {
                FillDictionary();
            }

        }

        /// <summary>
        /// The dictionary is not consulted here, so the validation result does not depend on which
        /// materials were loaded.
        /// </summary>
        public override ValidationState Validate(string value, out string errorMessage)
        {

            return ValidateGuid(value, out errorMessage);

        }

        #endregion Public methods


        #region Private methods


        /// <summary>
        /// The field is replaced rather than cleared. A reference obtained earlier from
        /// GetGuidDictionary therefore keeps the old contents after a reload.
        /// </summary>
        private void FillDictionary()
        {

            materialDictionary = new Dictionary<string, string>();

            if (scenProcDataModelSettings.Default.NoGUIMode == true)
            {

                return;

            }

            if (FsUtilsSettingsWrapper.PreferredFsVersion != EvviRex.Utils.FS.FsVersion.FS2004)
            {

                MaterialSets materialSetsDataModel = new MaterialSets(FsUtilsSettingsWrapper.PreferredFsVersion);

                materialDictionary = materialSetsDataModel.GetObjectDictionary();

                // An empty result is logged as a read failure and kept. Completion then offers
                // nothing, and every tooltip comes back empty.
                if (materialDictionary.Count == 0)
                {

                    RaiseEventLogMessage("Failed to read materials", EventLogLevel.Error);

                    return;

                }

                // FromSPB only selects which source file the information message names; both
                // branches keep the same dictionary.
                if (materialSetsDataModel.FromSPB == true)
                {

                    RaiseEventLogMessage("Read Materials.spb", EventLogLevel.Information);

                    return;

                }

                RaiseEventLogMessage("Read Materials.xml", EventLogLevel.Information);

            }

        }


        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {

            List<ICompletionData> completionDataList = new List<ICompletionData>();

            // Entries come out in the dictionary's enumeration order; this method does no sorting
            // or filtering by the typed character.
            foreach (KeyValuePair<string, string> materialKeyValuePair in materialDictionary)
            {

                completionDataList.Add(new SnippetCompletionData(new Snippet(materialKeyValuePair.Value, materialKeyValuePair.Key, materialKeyValuePair.Value), 0));

            }

            return completionDataList.ToArray();

        }

        public override Dictionary<string, string> GetGuidDictionary()
        {

            return materialDictionary;

        }

        public override string GetTooltipText(string argumentValue)
        {

            // ContainsKey guards the indexer, which would throw KeyNotFoundException for an
            // unknown value, so unknown values get an empty tooltip. A null argumentValue still
            // throws ArgumentNullException from ContainsKey.
            if (materialDictionary.ContainsKey(argumentValue) == true)
            {

                return materialDictionary[argumentValue];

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
