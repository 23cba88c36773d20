/*
 * Reads the Autogen default.xml in the chosen simulator folder and turns each CLASS under a REGION
 * into a braced, converted GUID mapped to its NAME. The document is loaded once, in the
 * constructor. A missing or unparsable file leaves the document without a root element, so the
 * dictionary comes back empty.
 */
using EvviRex.Utils.FS;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace EvviRex.AutogenConfiguration
{
    public class DefaultXml : IBaseAutogenConfiguration
    {
        private readonly XmlDocument agnDefXML;

        public DefaultXml(FsVersion version)
        {
            string fsPath = FsUtilsSettingsWrapper.GetFsFolder(version);
            string fileName = string.Format("{0}\\Autogen\\default.xml", fsPath);

            agnDefXML = new XmlDocument();

            if (File.Exists(fileName))
            {
                try
                {
                    agnDefXML.Load(fileName);
                }
                catch
                {
                    // ignore
                }
            }
        }

        public Dictionary<string, string> GetObjectDictionary()
        {
            Dictionary<string, string> res = new();

            XmlElement root = agnDefXML.DocumentElement;
            if (root != null)
            {
                foreach (var region in root.SelectNodes("REGION"))
                {
                    foreach (var node in ((XmlNode)region).SelectNodes("CLASS"))
                    {
                        string name = ((XmlNode)node).SelectSingleNode("NAME").InnerText;
                        string guid = ((XmlNode)node).SelectSingleNode("GUID").InnerText.ToLower();
                        // The lowercased GUID is converted first and then wrapped in braces, so a
                        // converted value abc becomes {abc}.
                        string t = string.Format("{{{0}}}", GuidConverter.FS2004toFSX(guid));

                        // The same class can appear under several regions, and only the first NAME
                        // found is kept.
                        if (!res.ContainsKey(t))
                            res.Add(t, name);
                    }
                }
            }

            return res;
        }
    }
}
