/*
 * Provides a single-GUID bridge extrusion argument whose completion, tooltips and GUID lookup all
 * read one dictionary loaded from a BridgeExtrusions reader for the preferred simulator version.
 * The dictionary is built at construction and rebuilt only when a configuration reload reports a
 * simulator version change. In no-GUI mode, or for FSX, it stays empty, so completion offers
 * nothing and tooltips return empty text. Load results are logged through the base class's event.
 */
using EvviRex.AutogenConfiguration;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps;
using EvviRex.Utils.FS;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.Snippets;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvviRex.scenProc.Steps.Arguments;

/// <summary>
/// Class that holds the name of the extrusion.
/// </summary>
public class XmlBridgeExtrusion : StepArgument, IReceiveTriggerConfigurationReload
{
    /// <summary>
    /// Maps each extrusion GUID to its name; each reload replaces the instance rather than clearing
    /// it, so a dictionary already handed out by GetGuidDictionary keeps its old contents.
    /// </summary>
    Dictionary<string, string> extrusionDict;

    /// <summary>
    /// Initializes a new instance of the <see cref="XmlBridgeExtrusion" /> class.
    /// </summary>
    /// <param name="step">The <see cref="ProcStep"/> object this instance is bound to.</param>
    public XmlBridgeExtrusion(ProcStep step) : base(step,
                                       StepArgumentType.XMLBridgeExtrusion, true)
    {
        FillExtrusionDict();
    }

    /// <inheritdoc />
    public void OnTriggerConfigurationReload(ConfigurationChange change)
    {
        // Any other kind of configuration change leaves the loaded extrusions as they are.
        if (change == ConfigurationChange.FSVersionChanged)
        {
            FillExtrusionDict();
        }
    }

    /// <inheritdoc />
    public override ValidationState Validate(string value, out string errorMessage)
    {
        // Only one extrusion GUID is accepted, not a list.
        return ValidateGuid(value, out errorMessage);
    }

    private void FillExtrusionDict()
    {
        // Resetting before any early return means the completion and tooltip members see an empty
        // dictionary, never null or entries for the previous simulator version.
        extrusionDict = [];

        if (scenProcDataModelSettings.Default.NoGUIMode is true)
        {
            return;
        }

        // As for vegetation, FSX is skipped and leaves the dictionary empty without logging.
        if (FsUtilsSettingsWrapper.PreferredFsVersion != EvviRex.Utils.FS.FsVersion.FSX)
        {
            var bridgeExtrusion = new BridgeExtrusions(FsUtilsSettingsWrapper.PreferredFsVersion);
            extrusionDict = bridgeExtrusion.GetObjectDictionary();

            if (extrusionDict.Count == 0)
            {
                RaiseEventLogMessage("Failed to read bridge extrusions", EventLogLevel.Error);
            }
            else
            {
                // FromSPB tells which source file the entries came from, so the log names that
                // file.
                if (bridgeExtrusion.FromSPB)
                {
                    RaiseEventLogMessage("Read bridges from Extrusions.spb", EventLogLevel.Information);
                }
                else
                {
                    RaiseEventLogMessage("Read brdiges from Extrusions.xml", EventLogLevel.Information);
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

        foreach (var entry in extrusionDict)
        {
            // The name is the shown text and the GUID is the inserted text, which is the form
            // Validate accepts.
            d.Add(new SnippetCompletionData(new Snippet(entry.Value, entry.Key, entry.Value), 0));
        }

        return [.. d];
    }

    /// <inheritdoc />
    public override Dictionary<string, string> GetGuidDictionary()
    {
        return extrusionDict;
    }

    /// <inheritdoc />
    public override string GetTooltipText(string argumentValue)
    {
        // Only an exact match on the whole argument text finds a name, so a semicolon-separated
        // list or an unknown GUID gets no tooltip.
        if (extrusionDict.ContainsKey(argumentValue))
        {
            return extrusionDict[argumentValue];
        }
        else
        {
            return string.Empty;
        }
    }

    /// <inheritdoc />
    public override ContextMenuType GetContextMenuType()
    {
        return ContextMenuType.SelectGUID;
    }
}
