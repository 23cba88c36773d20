using System.IO;
using EvviRex.Interfaces.Events;
using System.Collections.Generic;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;
using EvviRex.Utils.FS;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Effect-name argument that offers the effect files found in the preferred simulator's Effects
    /// folder as completions. Any value is accepted.
    /// </summary>
    public class EffectName : StepArgument, IReceiveTriggerConfigurationReload
    {
        #region Variable declaration
        /// <summary>
        /// This list is rebuilt as a new list rather than cleared, so a caller holding the old list
        /// keeps a stale snapshot.
        /// </summary>
        List<string> _effectList;
        #endregion

        #region Public methods

        /// <summary>
        /// Initializes a new instance of the EffectName class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public EffectName(ProcStep step) : base(step, StepArgumentType.EffectName, true) { FillEffectList(); }

        /// <summary>
        /// Called when the configuration is reloaded.
        /// </summary>
        /// <param name="change">Specifies what part of the configuration was changed.</param> 
        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            // A full configuration reload or a simulator version change rescans the folder. Other
            // kinds of change leave the list as it is.
            if (change == ConfigurationChange.ReloadSteps || change == ConfigurationChange.FSVersionChanged) FillEffectList();
        }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage) { errorMessage = string.Empty; return ValidationState.Valid; }

        /// <summary>
        /// Returns the code completion contained for a particular document state.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> ret = new List<ICompletionData>();
            // The effect name is used both as the completion text and as its description.
            foreach (string effect in _effectList) ret.Add(new DefaultCompletionData(effect, effect, 0));
            return ret.ToArray();
        }
        #endregion

        #region Private methods
        private void FillEffectList()
        {
            _effectList = new List<string>();
            // The folder is taken from the preferred simulator version at the time of the scan, so
            // the list is rescanned when that version changes.
            string fsFolder = FsUtilsSettingsWrapper.GetFsFolder(FsUtilsSettingsWrapper.PreferredFsVersion);
            string effectsFolder = fsFolder + "\\Effects";
            // If the Effects folder is missing, the list is left empty and completion offers
            // nothing, with no error shown.
            if (Directory.Exists(effectsFolder))
            {
                string[] files = Directory.GetFiles(effectsFolder, "*.fx");
                // Only the base names are kept, so "fire.fx" is offered as "fire".
                foreach (string file in files) _effectList.Add(Path.GetFileNameWithoutExtension(file));
            }
        }
        #endregion
    }
}
