/*
 * Loads one named autogen configuration from the simulator's Autogen folder, using the symbols in
 * its PropDefs folder, once in the constructor. Subclasses then pull id and FriendlyName pairs
 * from chosen child sets through ReadEntries. A missing folder or file, or a failed load, leaves
 * the set null, and every read then adds nothing.
 */
using EvviRex.Utils.FS;
using FlightToolkit.SimProp;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.AutogenConfiguration
{
    public abstract class SimPropAutogenConfiguration : IBaseAutogenConfiguration
    {
        private readonly PropertySet propertySet;
        private bool fromSPB;

        public bool FromSPB => fromSPB;

        /// <summary>
        /// Prefers the .spb form over the .xml form and records that choice in fromSPB. It returns
        /// an empty string when neither file exists, and the constructor's File.Exists check then
        /// rejects that string.
        /// </summary>
        private string DetermineConfigFilename(string fsPath, string configFile)
        {
            string spbName = string.Format("{0}\\Autogen\\{1}.spb", fsPath, configFile);
            string xmlName = string.Format("{0}\\Autogen\\{1}.xml", fsPath, configFile);

            if (File.Exists(spbName))
            {
                fromSPB = true;
                return spbName;
            }
            else
            if (File.Exists(xmlName))
            {
                return xmlName;
            }
            else
            {
                return string.Empty;
            }
        }

        protected SimPropAutogenConfiguration(FsVersion version, string configFile)
        {
            string fsPath = FsUtilsSettingsWrapper.GetFsFolder(version);
            string fileName = DetermineConfigFilename(fsPath, configFile);
            string pdPath = string.Format("{0}\\PropDefs", fsPath);
            if (Directory.Exists(pdPath) && File.Exists(fileName))
            {
                try
                {
                    Symbols symbols = Symbols.Load(pdPath);
                    propertySet = PropertySet.Load(symbols, fileName);
                }
                catch
                {
                    propertySet = null;
                }
            }
        }

        public abstract Dictionary<string, string> GetObjectDictionary();
        /// <summary>
        /// Adds each entry's lowercased id with its FriendlyName. An id already in the dictionary,
        /// from this call or an earlier one, is skipped, so the order of the calls decides which
        /// name wins.
        /// </summary>
        internal void ReadEntries(Dictionary<string, string> dict, string setName, string entryName)
        {
            if (propertySet != null)
            {
                var ps = propertySet.GetChildSet(setName);
                if (ps != null)
                {
                    foreach (var pse in ps.GetChildSets(entryName))
                    {
                        string guid = pse.GetChildProperty("id").String.ToLower();
                        string name = pse.GetChildProperty("FriendlyName").String;
                        if (!dict.ContainsKey(guid))
                            dict.Add(guid, name);
                    }
                }
            }
        }
    }
}
