/*
 * Offers the terrain textures listed in the active simulator's terrain.cfg as a GUID argument. The
 * dictionary read from that file feeds code completion, tooltips and the GUID selection menu,
 * while validation only checks that the value parses as a single GUID. The dictionary is rebuilt
 * at construction and again whenever a configuration reload reports a changed simulator version.
 * In NoGUIMode it stays empty.
 */
using EvviRex.AutogenConfiguration;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps;
using EvviRex.Utils.FS;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.Snippets;
using DigitalRune.Windows.TextEditor.GUI;
using System.Collections.Generic;
using System.Windows.Forms;
using EvviRex.Interfaces.Events;

namespace EvviRex.scenProc.Steps.Arguments;

/// <summary>
/// Class representing a GUID list of terrain textures.
/// </summary>
public class TerrainTextureGuid : StepArgument, IReceiveTriggerConfigurationReload
{
    /// <summary>
    /// Keys are matched against the argument value in GetTooltipText, and the matching values are
    /// returned as tooltip text.
    /// </summary>
    Dictionary<string, string> terrainTextureDict;

    /// <summary>
    /// Initializes a new instance of the <see cref="TerrainTextureGuid" /> class.
    /// </summary>
    /// <param name="step">The <see cref="ProcStep"/> object this instance is bound to.</param>
    public TerrainTextureGuid(ProcStep step) : base(step, StepArgumentType.TerrainTextureGUID, true)
    {
        // Runs after the base constructor, so _procStep is already set when RaiseEventLogMessage
        // stamps its message with the step name.
        FillDictionary();
    }

    /// <inheritdoc />
    public void OnTriggerConfigurationReload(ConfigurationChange change)
    {
        // Other configuration changes keep the current dictionary.
        if (change == ConfigurationChange.FSVersionChanged)
        {
            FillDictionary();
        }
    }

    private static string GetTerrainCfgPath()
    {
        // For the three Prepar3D versions the file is taken from the common application data
        // folder. Every other version looks for terrain.cfg in the folder returned by GetFsFolder.
        if (FsUtilsSettingsWrapper.PreferredFsVersion == EvviRex.Utils.FS.FsVersion.Prepar3Dv4)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lockheed Martin\\Prepar3D v4\\terrain.cfg");
        }
        else if (FsUtilsSettingsWrapper.PreferredFsVersion == EvviRex.Utils.FS.FsVersion.Prepar3Dv5)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lockheed Martin\\Prepar3D v5\\terrain.cfg");
        }
        else if (FsUtilsSettingsWrapper.PreferredFsVersion == EvviRex.Utils.FS.FsVersion.Prepar3Dv6)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lockheed Martin\\Prepar3D v6\\terrain.cfg");
        }
        else
        {
            return Path.Combine(FsUtilsSettingsWrapper.GetFsFolder(FsUtilsSettingsWrapper.PreferredFsVersion), "terrain.cfg");
        }
    }

    private void FillDictionary()
    {
        // Reset first, so an early return or a missing file leaves an empty dictionary instead of
        // the entries from a previous simulator version.
        terrainTextureDict = [];

        // In NoGUIMode no file is read and no log message is raised.
        if (scenProcDataModelSettings.Default.NoGUIMode is true)
        {
            return;
        }

        string filePath = GetTerrainCfgPath();
        if (File.Exists(filePath))
        {
            var terrainCfg = new TerrainCfg(filePath);
            terrainTextureDict = terrainCfg.GetGUIDNameDict();
        }

        // An empty result covers both a missing file and a file that yielded no entries, and both
        // cases are logged as errors.
        if (terrainTextureDict.Count == 0)
        {
            RaiseEventLogMessage("Failed to read terrain.cfg", EventLogLevel.Error);
        }
        else
        {
            RaiseEventLogMessage("Read terrain.cfg", EventLogLevel.Information);
        }
    }

    /// <inheritdoc />
    public override ValidationState Validate(string value, out string errorMessage)
    {
        // Only a single GUID is accepted, so "x;y" fails here even when both parts are valid
        // GUIDs.
        return ValidateGuid(value, out errorMessage);
    }

    /// <inheritdoc />
    public override ICompletionData[] GenerateCompletionData(string fileName,
                                                     TextArea textArea,
                                                     char charTyped)
    {
        var d = new List<ICompletionData>();
        foreach (var entry in terrainTextureDict)
        {
            d.Add(new SnippetCompletionData(new Snippet(entry.Value, entry.Key), 0));
        }

        return [.. d];
    }

    /// <inheritdoc />
    public override Dictionary<string, string> GetGuidDictionary()
    {
        return terrainTextureDict;
    }

    /// <inheritdoc />
    public override string GetTooltipText(string argumentValue)
    {
        // A value that is not a key gets an empty tooltip instead of a KeyNotFoundException from
        // the indexer.
        if (terrainTextureDict.ContainsKey(argumentValue))
        {
            return terrainTextureDict[argumentValue];
        }
        else
        {
            return string.Empty;
        }
    }

    /// <inheritdoc />
    public override ContextMenuType GetContextMenuType()
    {
        // Unlike the base class, which returns None, this argument asks the editor for the GUID
        // selection menu.
        return ContextMenuType.SelectGUID;
    }
}
