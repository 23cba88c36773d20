using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using EvviRex.Utils;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.scenProc.Steps;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.UserControls;
using EvviRex.scenProc.Graphics;
using EvviRex.Geometry.sceneryObjects;
using EvviRex.FSUtils;
using EvviRex.AutogenConfiguration;
using EvviRex.AutogenConfiguration.XmlCache;
using EvviRex.Autogen;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;
using DigitalRune.Windows.TextEditor.Document;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using EvviRex.Interfaces;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Adds options to import from OGR format
    /// </summary>
    public class ImportOgrOptions : StepArgument
    {
        /// <summary>
        /// Available OGR import options
        /// </summary>
        public enum eImportOgrOptions
        {
            /// <summary>
            /// Do not map shape holes to forestation holes
            /// </summary>
            DONTPROCESHOLES = 0
        }

        /// <summary>
        /// Create ImportOgrOptions object
        /// </summary>
        public ImportOgrOptions(ProcStep step) : base(step, StepArgumentType.ImportOgrOptions, true)
        { }

        /// <summary>
        /// Validate value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Boolean Validate(string value)
        {
            // Accepts only names from eImportOgrOptions; the label is the wording used in the
            // validation message.
            return ValidateAllowedEnumValues<eImportOgrOptions>(value, "import OGR option");
        }

        /// <summary>
        /// Generate intellisense data
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // Completion entries come straight from the enum, so adding a member is enough to
            // offer it in the editor.
            return GetCompletionFromEnum<eImportOgrOptions>();
        }
    }

    /// <summary>
    /// Handles a list of object class GUIDs
    /// </summary>
    public class LibraryClassGUID : StepArgument, ReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Maps class GUID to display name. Completion, tooltips and the GUID selection menu all
        /// read from it. A reload replaces the whole instance rather than changing it in place.
        /// </summary>
        Dictionary<String, String> objectClassDict;

        /// <summary>
        /// Create LibraryClassGUID object
        /// </summary>
        public LibraryClassGUID(ProcStep step) : base(step, StepArgumentType.LibraryClassGUID, true)
        {
            // Filled at construction, so completion is available before any configuration change
            // is reported.
            FillDictionary();
        }

        /// <summary>
        /// Reload when configuration changes
        /// </summary>
        /// <param name="change"></param>
        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            // Only a change of simulator reloads the list, because the source files depend on the
            // preferred simulator version. Other changes leave it untouched.
            if (change == ConfigurationChange.Simulator)
            {
                FillDictionary();
            }
        }

        /// <summary>
        /// Validate GUID list
        /// </summary>
        public override Boolean Validate(string value)
        {
            // Checks only the GUID list format. The dictionary is not consulted, so GUIDs missing
            // from the loaded configuration still pass, including in no GUI mode.
            return ValidateGUIDList(value);
        }

        /// <summary>
        /// Fill the dictionary
        /// </summary>
        void FillDictionary()
        {
            // Create an empty dummy dic in no gui mode
            objectClassDict = new Dictionary<string, string>();
            // In no GUI mode the dictionary stays empty, so completion returns nothing and every
            // tooltip is empty. Validation is unaffected.
            if (scenProcDataModelSettings.Default.NoGUIMode) { return; }

            // Unlike the other arguments, this one does not check for FSVersion.NotInstalled
            // before reading. An empty result then ends up in the warning branch below.
            DefaultXml autogenConfig = new DefaultXml(new FSUtilsSettingsWrapper().PreferredFSVersion);
            objectClassDict = autogenConfig.GetObjectDictionary();

            // An empty dictionary is the only failure signal checked here. The field keeps the
            // empty result, so the UI simply offers no entries.
            if (objectClassDict.Count == 0)
            {
                RaiseEventLogMessage("Failed to read Default.xml", EventLogLevel.warning);
                return;
            }

            RaiseEventLogMessage("Read Default.xml", EventLogLevel.info);
        }

        /// <summary>
        /// Generate intellisense data
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // One completion entry per known class. The display name is shown and inserted, and
            // the GUID is passed as the snippet's second argument.
            List<ICompletionData> list = new List<ICompletionData>();

            foreach (KeyValuePair<string, string> pair in objectClassDict)
            {
                // Keys are GUIDs and values are names, matching the lookup in GetTooltipText.
                list.Add(new SnippetCompletionData(new Snippet(pair.Value, pair.Key, pair.Value)));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Get GUID dictionary
        /// </summary>
        public override Dictionary<String, String> GetGUIDDictionary()
        {
            // Returns the live field rather than a copy. Callers holding it keep the old instance
            // after a reload, because FillDictionary assigns a new one.
            return objectClassDict;
        }

        /// <summary>
        /// Function used to get the tooltip for a GUID
        /// </summary>
        public override String GetTooltipText(String argument)
        {
            // Unknown GUIDs, or an empty dictionary in no GUI mode, give String.Empty instead of
            // throwing.
            if (objectClassDict.ContainsKey(argument))
            {
                return objectClassDict[argument];
            }

            return String.Empty;
        }

        /// <summary>
        /// Return the ContextMenuType
        /// </summary>
        /// <returns></returns>
        public override ContextMenuType GetContextMenuType()
        {
            // Tells the editor to offer the GUID selection menu for this argument.
            return ContextMenuType.SelectGUID;
        }
    }

    /// <summary>
    /// Handles a list of object GUIDs
    /// </summary>
    public class LibraryObjectGUID : StepArgument
    {
        /// <summary>
        /// Create LibraryObjectGUID object
        /// </summary>
        public LibraryObjectGUID(ProcStep step) : base(step, StepArgumentType.LibraryObjectGUID, false)
        {
        }

        /// <summary>
        /// Validate
        /// </summary>
        public override Boolean Validate(string value)
        {
            // No dictionary is kept for object GUIDs, so there is no completion or tooltip
            // support. Only the list format is checked.
            return ValidateGUIDList(value);
        }
    }

    /// <summary>
    /// Provides a list of available polygon building layouts
    /// </summary>
    public class PolyBuildingGUID : StepArgument, ReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Maps extrusion GUID to name, read from the preferred simulator's building extrusions.
        /// </summary>
        Dictionary<String, String> extrusionDict;

        /// <summary>
        /// Create a PolyBuilding object
        /// </summary>
        public PolyBuildingGUID(ProcStep step) : base(step, StepArgumentType.PolyBuildingGUID, false)
        {
            // Filled at construction; it is refilled whenever the simulator changes.
            FillExutrsionDict();
        }

        /// <summary>
        /// Reload when configuration changes
        /// </summary>
        /// <param name="change"></param>
        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            // Only a change of simulator reloads the list; any other change keeps the current
            // entries.
            if (change == ConfigurationChange.Simulator)
            {
                FillExutrsionDict();
            }
        }

        /// <summary>
        /// Validate value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Boolean Validate(string value)
        {
            // Checks the GUID list format only, not whether each GUID exists in the loaded
            // extrusions.
            return ValidateGUIDList(value);
        }

        /// <summary>
        /// Fill the extrusion dictionary
        /// </summary>
        public void FillExutrsionDict()
        {
            // Create an empty dummy dic in no gui mode
            extrusionDict = new Dictionary<String, String>();
            // The empty dictionary assigned just above is what remains in no GUI mode. The same is
            // true when no simulator is installed, because the version check below is then skipped
            // silently without any log message.
            if (scenProcDataModelSettings.Default.NoGUIMode) { return; }

            FSUtilsSettingsWrapper fsu = new FSUtilsSettingsWrapper();

            // With no simulator installed there is nothing to read, and no warning is logged for
            // this case.
            if (fsu.PreferredFSVersion != FSVersion.NotInstalled)
            {
                BuildingExtrusions extrusions = new BuildingExtrusions(fsu.PreferredFSVersion);

                extrusionDict = extrusions.GetObjectDictionary();

                // An empty result is logged as a failed read. Because of the early return, no
                // success message follows.
                if (extrusionDict.Count == 0)
                {
                    RaiseEventLogMessage("Failed to read building Extrusions", EventLogLevel.warning);
                    return;
                }

                // Logs whether entries came from the .spb or the .xml source. FromSPB is read only
                // after a non-empty result, so each call produces exactly one message.
                if (extrusions.FromSPB)
                {
                    RaiseEventLogMessage("Read buildings from Extrusions.spb", EventLogLevel.info);
                    return;
                }

                RaiseEventLogMessage("Read buildings from Extrusions.xml", EventLogLevel.info);
            }
        }


        /// <summary>
        /// Generate intellisense data
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> list = new List<ICompletionData>();

            // Display name, GUID, and the name again are passed to Snippet, as for the other GUID
            // arguments.
            foreach (KeyValuePair<string, string> pair in extrusionDict)
            {
                list.Add(new SnippetCompletionData(new Snippet(pair.Value, pair.Key, pair.Value)));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Get GUID dictionary
        /// </summary>
        public override Dictionary<String, String> GetGUIDDictionary()
        {
            // Returns the live instance, which is replaced, not modified, on reload.
            return extrusionDict;
        }

        /// <summary>
        /// Function used to get the tooltip for a GUID
        /// </summary>
        public override String GetTooltipText(String argument)
        {
            // Missing GUIDs yield an empty tooltip.
            if (extrusionDict.ContainsKey(argument))
            {
                return extrusionDict[argument];
            }

            return String.Empty;
        }

        /// <summary>
        /// Return the ContextMenuType
        /// </summary>
        /// <returns></returns>
        public override ContextMenuType GetContextMenuType()
        {
            return ContextMenuType.SelectGUID;
        }
    }

    /// <summary>
    /// Provides a selection of GUIDs where to find roof textures
    /// </summary>
    public class RoofGUID : StepArgument, ReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Maps roof GUID to description name for the preferred simulator.
        /// </summary>
        Dictionary<String, String> roofDictionary;

        /// <summary>
        /// Create a RoofGUID object
        /// </summary>
        public RoofGUID(ProcStep step) : base(step, StepArgumentType.RoofGUID, true)
        {
            FillDictionary();
        }

        /// <summary>
        /// Reload when configuration changes
        /// </summary>
        /// <param name="change"></param>
        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            // Reloads only when the simulator selection changes.
            if (change == ConfigurationChange.Simulator)
            {
                FillDictionary();
            }
        }

        /// <summary>
        /// Validate value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Boolean Validate(string value)
        {
            // Validates the list format only; the roof dictionary is not consulted.
            return ValidateGUIDList(value);
        }

        /// <summary>
        /// Fill the dictionary
        /// </summary>
        void FillDictionary()
        {
            // Create an empty dummy dic in no gui mode
            roofDictionary = new Dictionary<String, String>();
            // In no GUI mode, or with no simulator installed, the dictionary stays empty.
            if (scenProcDataModelSettings.Default.NoGUIMode) { return; }

            FSUtilsSettingsWrapper fsu = new FSUtilsSettingsWrapper();

            if (fsu.PreferredFSVersion != FSVersion.NotInstalled)
            {
                RoofDescriptions descriptions = new RoofDescriptions(fsu.PreferredFSVersion);
                roofDictionary = descriptions.GetObjectDictionary();

                // An empty result counts as a failed read and is logged as a warning.
                if (roofDictionary.Count == 0)
                {
                    RaiseEventLogMessage("Failed to read RoofDescriptions", EventLogLevel.warning);
                    return;
                }

                // Exactly one of the .spb or .xml messages is logged after a successful read.
                if (descriptions.FromSPB)
                {
                    RaiseEventLogMessage("Read RoofDescriptions.spb", EventLogLevel.info);
                    return;
                }

                RaiseEventLogMessage("Read RoofDescriptions.xml", EventLogLevel.info);
            }
        }

        /// <summary>
        /// Generate intellisense data
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> list = new List<ICompletionData>();

            // One completion entry per roof description.
            foreach (KeyValuePair<string, string> pair in roofDictionary)
            {
                list.Add(new SnippetCompletionData(new Snippet(pair.Value, pair.Key, pair.Value)));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Get GUID dictionary
        /// </summary>
        public override Dictionary<String, String> GetGUIDDictionary()
        {
            // Returns the live instance, which a reload replaces.
            return roofDictionary;
        }

        /// <summary>
        /// Function used to get the tooltip for a GUID
        /// </summary>
        public override String GetTooltipText(String argument)
        {
            // Unknown GUIDs yield String.Empty.
            if (roofDictionary.ContainsKey(argument))
            {
                return roofDictionary[argument];
            }

            return String.Empty;
        }

        /// <summary>
        /// Return the ContextMenuType
        /// </summary>
        /// <returns></returns>
        public override ContextMenuType GetContextMenuType()
        {
            return ContextMenuType.SelectGUID;
        }
    }

    /// <summary>
    /// Provides a selection of GUIDs where to find terrain textures
    /// </summary>
    public class TerrainTextureGUID : StepArgument, ReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Maps terrain texture GUID to name as read from terrain.cfg.
        /// </summary>
        Dictionary<String, String> terrainTextureDict;

        /// <summary>
        /// Create a TerrainTextureGUID object
        /// </summary>
        public TerrainTextureGUID(ProcStep step) : base(step, StepArgumentType.TerrainTextureGUID, true)
        {
            FillDictionary();
        }

        /// <summary>
        /// Reload when configuration changes
        /// </summary>
        /// <param name="change"></param>
        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            // Reloads only when the simulator changes, since the path to terrain.cfg depends on
            // it.
            if (change == ConfigurationChange.Simulator)
            {
                FillDictionary();
            }
        }

        /// <summary>
        /// Return the path to terrain.cfg
        /// </summary>
        /// <returns></returns>
        String GetTerrainCfgPath()
        {
            FSUtilsSettingsWrapper fsu = new FSUtilsSettingsWrapper();
            // For Prepar3D v4 and v5 the file is looked up under the common application data
            // folder instead of the simulator's install folder.
            if (fsu.PreferredFSVersion == FSVersion.Prepar3DV4)
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Lockheed Martin\Prepar3D v4\terrain.cfg");
            }
            else if (fsu.PreferredFSVersion == FSVersion.Prepar3DV5)
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Lockheed Martin\Prepar3D v5\terrain.cfg");
            }
            else
            {
                // For every other version, terrain.cfg is expected in the folder returned by
                // GetFSFolder for the preferred version. NotInstalled also reaches this branch; a
                // missing file is then handled by File.Exists in FillDictionary.
                return Path.Combine(fsu.GetFSFolder(fsu.PreferredFSVersion), @"terrain.cfg");
            }
        }

        /// <summary>
        /// Fill the dictionary
        /// </summary>
        void FillDictionary()
        {
            // Create an empty dummy dic in no gui mode
            terrainTextureDict = new Dictionary<String, String>();
            if (scenProcDataModelSettings.Default.NoGUIMode) { return; }

            // The path is resolved again on every fill, so a simulator change picks up the other
            // file.
            String terrainCfg = GetTerrainCfgPath();

            // If the file does not exist, the dictionary stays empty and the check below logs a
            // warning.
            if (File.Exists(terrainCfg))
            {
                TerrainCfg cfg = new TerrainCfg(terrainCfg);
                terrainTextureDict = cfg.GetGUIDNameDict();
            }

            // Covers both a missing file and a file that yielded no entries, so either case
            // produces one warning.
            if (terrainTextureDict.Count == 0)
            {
                RaiseEventLogMessage("Failed to read terrain.cfg", EventLogLevel.warning);
                return;
            }

            RaiseEventLogMessage("Read terrain.cfg", EventLogLevel.info);
        }

        /// <summary>
        /// Validate value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Boolean Validate(string value)
        {
            // A single GUID is expected here, unlike the list-valued arguments.
            return ValidateGUID(value);
        }

        /// <summary>
        /// Generate intellisense data
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> list = new List<ICompletionData>();

            foreach (KeyValuePair<string, string> pair in terrainTextureDict)
            {
                // Unlike the other GUID arguments, this uses the two-argument Snippet overload,
                // with the name first and the GUID second.
                list.Add(new SnippetCompletionData(new Snippet(pair.Value, pair.Key)));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Get GUID dictionary
        /// </summary>
        public override Dictionary<String, String> GetGUIDDictionary()
        {
            // Returns the live instance, which is replaced on reload.
            return terrainTextureDict;
        }

        /// <summary>
        /// Function used to get the tooltip for a GUID
        /// </summary>
        public override String GetTooltipText(String argument)
        {
            // Unknown GUIDs, or no loaded terrain.cfg, yield an empty tooltip.
            if (terrainTextureDict.ContainsKey(argument))
            {
                return terrainTextureDict[argument];
            }

            return String.Empty;
        }

        /// <summary>
        /// Return the ContextMenuType
        /// </summary>
        /// <returns></returns>
        public override ContextMenuType GetContextMenuType()
        {
            return ContextMenuType.SelectGUID;
        }
    }

    /// <summary>
    /// Provides a selection of available vegetation layouts
    /// </summary>
    public class VegetationGUID : StepArgument, ReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Maps vegetation GUID to name from the autogen descriptions.
        /// </summary>
        Dictionary<String, String> vegetationDictionary;

        /// <summary>
        /// Create a VegetationGUID object
        /// </summary>
        public VegetationGUID(ProcStep step) : base(step, StepArgumentType.VegetationGUID, true)
        {
            FillDictionary();
        }

        /// <summary>
        /// Reload when configuration changes
        /// </summary>
        /// <param name="change"></param>
        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            // Reloads only when the simulator selection changes.
            if (change == ConfigurationChange.Simulator)
            {
                FillDictionary();
            }
        }

        /// <summary>
        /// Validate value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Boolean Validate(string value)
        {
            // Validates the list format only; entries are not checked against the dictionary.
            return ValidateGUIDList(value);
        }

        /// <summary>
        /// Fill the dictionary
        /// </summary>
        void FillDictionary()
        {
            // Create an empty dummy dic in no gui mode
            vegetationDictionary = new Dictionary<String, String>();
            // In no GUI mode, or with no simulator installed, the dictionary stays empty without a
            // log message.
            if (scenProcDataModelSettings.Default.NoGUIMode) { return; }

            FSUtilsSettingsWrapper fsu = new FSUtilsSettingsWrapper();
            if (fsu.PreferredFSVersion != FSVersion.NotInstalled)
            {
                AutogenDescriptions descriptions = new AutogenDescriptions(fsu.PreferredFSVersion);

                vegetationDictionary = descriptions.GetObjectDictionary();

                // An empty result is logged as a failed read and returns before any success
                // message.
                if (vegetationDictionary.Count == 0)
                {
                    RaiseEventLogMessage("Failed to read AutogenDescriptions", EventLogLevel.warning);
                    return;
                }

                // Exactly one of the .spb or .xml messages is logged after a successful read.
                if (descriptions.FromSPB)
                {
                    RaiseEventLogMessage("Read AutogenDescriptions.spb", EventLogLevel.info);
                    return;
                }

                RaiseEventLogMessage("Read AutogenDescriptions.xml", EventLogLevel.info);
            }
        }

        /// <summary>
        /// Generate intellisense data
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> list = new List<ICompletionData>();

            foreach (KeyValuePair<string, string> pair in vegetationDictionary)
            {
                list.Add(new SnippetCompletionData(new Snippet(pair.Value, pair.Key, pair.Value)));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Get GUID dictionary
        /// </summary>
        public override Dictionary<String, String> GetGUIDDictionary()
        {
            // Returns the live instance, which a reload replaces.
            return vegetationDictionary;
        }

        /// <summary>
        /// Function used to get the tooltip for a GUID
        /// </summary>
        public override String GetTooltipText(String argument)
        {
            // Unknown GUIDs yield String.Empty.
            if (vegetationDictionary.ContainsKey(argument))
            {
                return vegetationDictionary[argument];
            }

            return String.Empty;
        }

        /// <summary>
        /// Return the ContextMenuType
        /// </summary>
        /// <returns></returns>
        public override ContextMenuType GetContextMenuType()
        {
            return ContextMenuType.SelectGUID;
        }
    }

    /// <summary>
    /// Provides a list of available bridge extrusions
    /// </summary>
    public class XMLBridgeExtrusion : StepArgument, ReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Maps bridge extrusion GUID to name. It is separate from the building extrusion
        /// dictionary in PolyBuildingGUID.
        /// </summary>
        Dictionary<String, String> extrusionDict;

        /// <summary>
        /// Create a XMLBridgeExtrusion object
        /// </summary>
        public XMLBridgeExtrusion(ProcStep step) : base(step, StepArgumentType.XMLBridgeExtrusion, true)
        {
            FillExtrusionDict();
        }

        /// <summary>
        /// Reload when configuration changes
        /// </summary>
        /// <param name="change"></param>
        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            // Reloads only when the simulator changes.
            if (change == ConfigurationChange.Simulator)
            {
                FillExtrusionDict();
            }
        }

        /// <summary>
        /// Validate value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Boolean Validate(string value)
        {
            // A single GUID is expected, not a list.
            return ValidateGUID(value);
        }

        /// <summary>
        /// Fill the extrusion dictionary
        /// </summary>
        void FillExtrusionDict()
        {
            // Create an empty dummy dic in no gui mode
            extrusionDict = new Dictionary<String, String>();
            // In no GUI mode, or with no simulator installed, the dictionary stays empty.
            if (scenProcDataModelSettings.Default.NoGUIMode) { return; }

            FSUtilsSettingsWrapper fsu = new FSUtilsSettingsWrapper();

            if (fsu.PreferredFSVersion != FSVersion.NotInstalled)
            {
                BridgeExtrusions extrusions = new BridgeExtrusions(fsu.PreferredFSVersion);

                extrusionDict = extrusions.GetObjectDictionary();

                // An empty result is logged as a warning and returns before any success message.
                if (extrusionDict.Count == 0)
                {
                    RaiseEventLogMessage("Failed to read bridge extrusions", EventLogLevel.warning);
                    return;
                }

                // The log names the source actually used, .spb or .xml.
                if (extrusions.FromSPB)
                {
                    RaiseEventLogMessage("Read bridges from Extrusions.spb", EventLogLevel.info);
                    return;
                }

                RaiseEventLogMessage("Read brdiges from Extrusions.xml", EventLogLevel.info);
            }
        }

        /// <summary>
        /// Generate intellisense data
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> list = new List<ICompletionData>();

            foreach (KeyValuePair<string, string> pair in extrusionDict)
            {
                list.Add(new SnippetCompletionData(new Snippet(pair.Value, pair.Key, pair.Value)));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Get GUID dictionary
        /// </summary>
        public override Dictionary<String, String> GetGUIDDictionary()
        {
            // Returns the live instance, which a reload replaces.
            return extrusionDict;
        }

        /// <summary>
        /// Function used to get the tooltip for a GUID
        /// </summary>
        public override String GetTooltipText(String argument)
        {
            // Unknown GUIDs yield String.Empty.
            if (extrusionDict.ContainsKey(argument))
            {
                return extrusionDict[argument];
            }

            return String.Empty;
        }

        /// <summary>
        /// Return the ContextMenuType
        /// </summary>
        /// <returns></returns>
        public override ContextMenuType GetContextMenuType()
        {
            return ContextMenuType.SelectGUID;
        }
    }

    /// <summary>
    /// Provides a list of available materials
    /// </summary>
    public class XMLBridgeMaterial : StepArgument, ReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Maps material set GUID to name for XML bridges.
        /// </summary>
        Dictionary<String, String> materialDictionary;

        /// <summary>
        /// Create a XMLBridgeMaterial object
        /// </summary>
        public XMLBridgeMaterial(ProcStep step) : base(step, StepArgumentType.XMLBridgeMaterial, true)
        {
            FillDictionary();
        }

        /// <summary>
        /// Reload when configuration changes
        /// </summary>
        /// <param name="change"></param>
        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            // Reloads only when the simulator changes.
            if (change == ConfigurationChange.Simulator)
            {
                FillDictionary();
            }
        }

        /// <summary>
        /// Validate value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Boolean Validate(string value)
        {
            // A single GUID is expected, not a list.
            return ValidateGUID(value);
        }

        /// <summary>
        /// Fill the material dictionary
        /// </summary>
        void FillDictionary()
        {
            // Create an empty dummy dic in no gui mode
            materialDictionary = new Dictionary<String, String>();
            // In no GUI mode, or with no simulator installed, the dictionary stays empty.
            if (scenProcDataModelSettings.Default.NoGUIMode) { return; }

            FSUtilsSettingsWrapper fsu = new FSUtilsSettingsWrapper();

            if (fsu.PreferredFSVersion != FSVersion.NotInstalled)
            {
                MaterialSets sets = new MaterialSets(fsu.PreferredFSVersion);

                materialDictionary = sets.GetObjectDictionary();

                // An empty result is logged as a warning and returns before any success message.
                if (materialDictionary.Count == 0)
                {
                    RaiseEventLogMessage("Failed to read materials", EventLogLevel.warning);
                    return;
                }

                // Exactly one source message is logged after a successful read.
                if (sets.FromSPB)
                {
                    RaiseEventLogMessage("Read Materials.spb", EventLogLevel.info);
                    return;
                }

                RaiseEventLogMessage("Read Materials.xml", EventLogLevel.info);
            }
        }

        /// <summary>
        /// Generate intellisense data
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> list = new List<ICompletionData>();

            foreach (KeyValuePair<string, string> pair in materialDictionary)
            {
                list.Add(new SnippetCompletionData(new Snippet(pair.Value, pair.Key, pair.Value)));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Get GUID dictionary
        /// </summary>
        public override Dictionary<String, String> GetGUIDDictionary()
        {
            // Returns the live instance, which a reload replaces.
            return materialDictionary;
        }

        /// <summary>
        /// Function used to get the tooltip for a GUID
        /// </summary>
        public override String GetTooltipText(String argument)
        {
            // Unknown GUIDs yield String.Empty.
            if (materialDictionary.ContainsKey(argument))
            {
                return materialDictionary[argument];
            }

            return String.Empty;
        }

        /// <summary>
        /// Return the ContextMenuType
        /// </summary>
        /// <returns></returns>
        public override ContextMenuType GetContextMenuType()
        {
            return ContextMenuType.SelectGUID;
        }
    }

    /// <summary>
    /// Provides a list of available XML bridge options
    /// </summary>
    public class XMLBridgeOptions : StepArgument
    {
        /// <summary>
        /// Collection of available XML bridge options
        /// </summary>
        public enum eXMLBridgeOptions
        {
            /// <summary>
            /// Don’t create a platform
            /// </summary>
            NOPLATFORM= 0
        }

        /// <summary>
        /// Create XMLBridgeOptions object
        /// </summary>
        public XMLBridgeOptions(ProcStep step) : base(step, StepArgumentType.XMLBridgeOptions, true)
        {
        }

        /// <summary>
        /// Validate value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Boolean Validate(string value)
        {
            // Accepts only names from eXMLBridgeOptions.
            return ValidateAllowedEnumValues<eXMLBridgeOptions>(value, "XML bridge option");
        }

        /// <summary>
        /// Generate intellisense data
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // Completion lists every member of the enum.
            return GetCompletionFromEnum<eXMLBridgeOptions>();
        }
    }

    /// <summary>
    /// Provides a list of all available vector placements for XML bridges
    /// </summary>
    public class XMLBridgeVectorPlacement : StepArgument, ReceiveTriggerConfigurationReload
    {
        /// <summary>
        /// Maps vector placement GUID to name for XML bridges.
        /// </summary>
        Dictionary<String, String> vectorPlacementDict;

        /// <summary>
        /// Create a XMLBridgeVectorPlacement object
        /// </summary>
        public XMLBridgeVectorPlacement(ProcStep step) : base(step, StepArgumentType.XMLBridgeVectorPlacement, true)
        {
            FillDictionary();
        }

        /// <summary>
        /// Reload when configuration changes
        /// </summary>
        /// <param name="change"></param>
        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            // Reloads only when the simulator changes.
            if (change == ConfigurationChange.Simulator)
            {
                FillDictionary();
            }
        }

        /// <summary>
        /// Validate value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Boolean Validate(string value)
        {
            // A single GUID is expected, not a list.
            return ValidateGUID(value);
        }

        /// <summary>
        /// Follows the same rules as the other fills. The dictionary is reset first and left empty
        /// in no GUI mode or when no simulator is installed. A non-empty result logs its source
        /// exactly once.
        /// </summary>
        void FillDictionary()
        {
            // Create an empty dummy dic in no gui mode
            vectorPlacementDict = new Dictionary<String, String>();
            if (scenProcDataModelSettings.Default.NoGUIMode) { return; }

            FSUtilsSettingsWrapper fsu = new FSUtilsSettingsWrapper();

            if (fsu.PreferredFSVersion != FSVersion.NotInstalled)
            {
                BridgeVectorPlacement placements = new BridgeVectorPlacement(fsu.PreferredFSVersion);

                vectorPlacementDict = placements.GetObjectDictionary();

                // An empty result is logged as a warning and returns before any success message.
                if (vectorPlacementDict.Count == 0)
                {
                    RaiseEventLogMessage("Failed to read bridge vector placement", EventLogLevel.warning);
                    return;
                }

                if (placements.FromSPB)
                {
                    RaiseEventLogMessage("Read bridge vector placements from Extrusions.spb", EventLogLevel.info);
                    return;
                }

                RaiseEventLogMessage("Read brdige vector placements from Extrusions.xml", EventLogLevel.info);
            }
        }

        /// <summary>
        /// Generate intellisense data
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> list = new List<ICompletionData>();

            foreach (KeyValuePair<string, string> pair in vectorPlacementDict)
            {
                list.Add(new SnippetCompletionData(new Snippet(pair.Value, pair.Key, pair.Value)));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Get GUID dictionary
        /// </summary>
        public override Dictionary<String, String> GetGUIDDictionary()
        {
            // Returns the live instance, which a reload replaces.
            return vectorPlacementDict;
        }

        /// <summary>
        /// Function used to get the tooltip for a GUID
        /// </summary>
        public override String GetTooltipText(String argument)
        {
            // Unknown GUIDs yield String.Empty.
            if (vectorPlacementDict.ContainsKey(argument))
            {
                return vectorPlacementDict[argument];
            }

            return String.Empty;
        }

        /// <summary>
        /// Return the ContextMenuType
        /// </summary>
        /// <returns></returns>
        public override ContextMenuType GetContextMenuType()
        {
            return ContextMenuType.SelectGUID;
        }
    }

    /// <summary>
    /// Provides a list of available XML exclude types
    /// </summary>
    public class XMLExcludeType : StepArgument
    {
        /// <summary>
        /// List of available exclude types
        /// </summary>
        public enum eXmlExcludeType
        {
            /// <summary>
            /// Exclude all objects
            /// </summary>
            EXCLUDE_ALL = 0,
            /// <summary>
            /// Excludes beacon objects
            /// </summary>
            EXCLUDE_BEACON,
            /// <summary>
            /// Excludes effects
            /// </summary>
            EXCLUDE_EFFECTS,
            /// <summary>
            /// Excludes bridges created with Extrusion.xml
            /// </summary>
            EXCLUDE_EXTRUSION_BRIDGES,
            /// <summary>
            /// Excludes objects that look like normal buildings
            /// </summary>
            EXCLUDE_GENERIC_BUILDINGS,
            /// <summary>
            /// Excludes objects that can be found in Scenery/Library.FS.openLOD
            /// </summary>
            EXCLUDE_LIBRARY_OBJECTS,
            /// <summary>
            /// Excludes taxiway signs
            /// </summary>
            EXCLUDE_TAXIWAY_SIGNS,
            /// <summary>
            /// Excludes trigger objects
            /// </summary>
            EXCLUDE_TRIGGER_OBJECTS,
            /// <summary>
            /// Excludes objects that show windsock behaviour
            /// </summary>
            EXCLUDE_WINDSOCK_OBJECTS
        }

        /// <summary>
        /// Create XMLExcludeType object
        /// </summary>
        public XMLExcludeType(ProcStep step) : base(step, StepArgumentType.XMLExcludeType, true)
        {
        }

        /// <summary>
        /// Validate value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Boolean Validate(string value)
        {
            // Accepts only names from eXmlExcludeType, so adding a member widens what validates.
            return ValidateAllowedEnumValues<eXmlExcludeType>(value, "XML exclude type");
        }

        /// <summary>
        /// Generate intellisense data
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // Completion lists every exclude type in the enum.
            return GetCompletionFromEnum<eXmlExcludeType>();
        }
    }

    /// <summary>
    /// Provides a list of available XML options
    /// </summary>
    public class XMLObjectOptions : StepArgument
    {
        /// <summary>
        /// List available objects options
        /// </summary>
        public enum eXmlObjectOptions
        {
            /// <summary>
            /// Raise the object correctly above terrain by preventing any autogen suppression
            /// </summary>
            NOAUTOGENSUPPRESSION = 0,
            /// <summary>
            /// Makes objects “invincible”; FSX progressively destroys objects whenever the aircraft bumps into them
            /// </summary>
            NOCRASH,
            /// <summary>
            /// NOSHADOW: Disables the shadow, which typically causes a dark circle to be rendered on the ground (or some other object) under the object
            /// </summary>
            NOSHADOW,
            /// <summary>
            /// Weather/night fog has no effect on the object
            /// </summary>
            NOFOG,
            /// <summary> 
            /// The object’s location will not be subject to the Z-buffer’s test, which prevents the rendering of objects that are obstructed by other objects. Instead, the linked object will always be rendered on top of other objects that might otherwise obstruct it
            /// </summary>
            NOZTEST,
            /// <summary>
            /// The object will not write its location to the Z-buffer. (In short, do not use)
            /// </summary>
            NOZWRITE,
            /// <summary>
            /// The object's base lies on altitude level (a.s.l.)
            /// </summary>
            ALTISMSL,
            /// <summary>
            /// No special options
            /// </summary>
            NONE,
        }

        /// <summary>
        /// Create XMLObjectOptions object
        /// </summary>
        public XMLObjectOptions(ProcStep step) : base(step, StepArgumentType.XMLObjectOptions, true)
        {
        }

        /// <summary>
        /// Validate value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Boolean Validate(string value)
        {
            // Accepts only names from eXmlObjectOptions; NONE is itself one of the accepted names.
            return ValidateAllowedEnumValues<eXmlObjectOptions>(value, "XML object option");
        }

        /// <summary>
        /// Generate intellisense data
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // Completion lists every object option in the enum, including NONE.
            return GetCompletionFromEnum<eXmlObjectOptions>();
        }
    }
}
