/*
 * Provides a semicolon list of vegetation object GUIDs as an argument and checks each entry with
 * ValidateGuidList. The lookup dictionary comes from the autogen descriptions of the preferred
 * simulator version and feeds completion, tooltips and the GUID selection menu. It is rebuilt at
 * construction and after a simulator version change, and stays empty in NoGUIMode and for FSX.
 */
using EvviRex.AutogenConfiguration;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps;
using EvviRex.Utils.FS;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.Snippets;
using DigitalRune.Windows.TextEditor.GUI;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvviRex.scenProc.Steps.Arguments;

/// <summary>
/// Class representing a GUID list of vegetation objects.
/// </summary>
public class VegetationGuid : StepArgument, IReceiveTriggerConfigurationReload
{
    /// <summary>
    /// Replaced rather than cleared on each fill, so a dictionary returned earlier by
    /// GetGuidDictionary does not see later reloads.
    /// </summary>
    Dictionary<string, string> vegetationDictionary;

    /// <summary>
    /// Initializes a new instance of the <see cref="VegetationGuid" /> class.
    /// </summary>
    /// <param name="step">The <see cref="ProcStep"/> object this instance is bound to.</param>
    public VegetationGuid(ProcStep step)
        : base(step, StepArgumentType.VegetationGUID, true)
    {
        FillDictionary();
    }

    /// <inheritdoc />
    public void OnTriggerConfigurationReload(ConfigurationChange change)
    {
        if (change == ConfigurationChange.FSVersionChanged)
        {
            FillDictionary();
        }
    }

    /// <inheritdoc />
    public override ValidationState Validate(string value, out string errorMessage)
    {
        // Every entry is checked, and only the last failure is reported: for "a;b" with both parts
        // invalid, the message names b.
        return ValidateGuidList(value, out errorMessage);
    }

    private void FillDictionary()
    {
        vegetationDictionary = [];

        if (scenProcDataModelSettings.Default.NoGUIMode is true)
        {
            return;
        }

        // FSX gets no dictionary and no log message, so completion and tooltips are empty for it.
        if (FsUtilsSettingsWrapper.PreferredFsVersion != EvviRex.Utils.FS.FsVersion.FSX)
        {
            var autogenDescriptions = new AutogenDescriptions(FsUtilsSettingsWrapper.PreferredFsVersion);
            vegetationDictionary = autogenDescriptions.GetObjectDictionary();

            // Only an empty result is logged as an error. Any non-empty dictionary counts as a
            // successful read.
            if (vegetationDictionary.Count == 0)
            {
                RaiseEventLogMessage("Failed to read AutogenDescriptions", EventLogLevel.Error);
            }
            else
            {
                // FromSPB decides which source file name the information message reports.
                if (autogenDescriptions.FromSPB)
                {
                    RaiseEventLogMessage("Read AutogenDescriptions.spb", EventLogLevel.Information);
                }
                else
                {
                    RaiseEventLogMessage("Read AutogenDescriptions.xml", EventLogLevel.Information);
                }
            }
        }
    }

    /// <inheritdoc />
    public override ICompletionData[] GenerateCompletionData(string fileName,
                                                     TextArea textArea,
                                                     char charTyped)
    {
        var d = new List<ICompletionData>();
        foreach (var entry in vegetationDictionary)
        {
            // Unlike TerrainTextureGuid, the value is also passed as a third Snippet argument.
            d.Add(new SnippetCompletionData(new Snippet(entry.Value, entry.Key, entry.Value), 0));
        }

        return [.. d];
    }

    /// <inheritdoc />
    public override Dictionary<string, string> GetGuidDictionary()
    {
        return vegetationDictionary;
    }

    /// <inheritdoc />
    public override string GetTooltipText(string argumentValue)
    {
        // Keys are compared with ordinal string equality, and a value without a match gets an
        // empty tooltip.
        foreach (var entry in vegetationDictionary)
        {
            if (entry.Key == argumentValue)
            {
                return entry.Value;
            }
        }
        return string.Empty;
    }

    /// <inheritdoc />
    public override ContextMenuType GetContextMenuType()
    {
        return ContextMenuType.SelectGUID;
    }
}
