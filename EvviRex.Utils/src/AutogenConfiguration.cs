/*
 * Builds id-to-friendly-name lookup tables from a simulator's autogen configuration for a given
 * FSVersion. Each public Parse...Dict method gets the install folder from GetFSFolder and prefers
 * the binary .spb file. It copies that file into the temp scenProc folder and converts it with
 * spb2xml.ExtractXML; only when no .spb exists does it read the .xml beside it, and a private
 * parser then walks the XML. The public methods swallow every exception and return an empty
 * dictionary, so a missing folder, a malformed file or a repeated id all look like no entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace EvviRex.Utils
{
    /// <summary>
    /// Holds only static members, so nothing is kept between calls and each call reads the files
    /// again.
    /// </summary>
    public class AutogenConfiguration
    {
        /// <summary>
        /// The parameter is a file path handed to XmlDocument.Load, not XML text. Roof entries and
        /// roof groups go into one dictionary keyed by lowercased id. Because Dictionary.Add throws
        /// on a repeated key, an id shared by a roof and a group, or two ids differing only in
        /// case, makes the whole parse throw. A missing Autogen.BuildingRoofs or
        /// Autogen.BuildingRoofGroups node throws a NullReferenceException in the same way.
        /// </summary>
        private static Dictionary<string, string> ParseRoofDescriptions(string xml)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(xml);

            XmlElement root = xmlDocument.DocumentElement;
            XmlNode Dir = root.SelectSingleNode("Autogen.BuildingRoofs");

            XmlNode Friendly;
            string FriendlyName;
            string ID;
            XmlNode layouts;

            // parse list of roofs
            foreach (XmlNode Layout in Dir.SelectNodes("RoofEntry"))
            {
                // If neither FriendlyName nor Groups.FriendlyName exists, Friendly stays null and
                // reading InnerText below throws.
                Friendly = Layout.SelectSingleNode("FriendlyName");
                if (Friendly == null)
                {
                    // Prepar3D
                    Friendly = Layout.SelectSingleNode("Groups.FriendlyName");
                }

                FriendlyName = Friendly.InnerText;
                // A missing id attribute makes GetNamedItem return null and this line throws;
                // lowercasing means callers must lowercase their lookup keys too.
                ID = Layout.Attributes.GetNamedItem("id").Value.ToLower();
                result.Add(ID, FriendlyName);
            }

            
            layouts = root.SelectSingleNode("Autogen.BuildingRoofGroups");

            // parse list of roof groups
            foreach (XmlNode Layout in layouts.SelectNodes("Grouping"))
            {
                // This loop and the Groups.Grouping loop both run, so a file using either tag
                // name, or both, is read. Group names get no Groups.FriendlyName fallback.
                FriendlyName = Layout.SelectSingleNode("FriendlyName").InnerText;
                ID = Layout.Attributes.GetNamedItem("id").Value.ToLower();
                result.Add(ID, FriendlyName);
            }
            // parse list of roof groups (Prepar3D has a different tag name)
            foreach (XmlNode Layout in layouts.SelectNodes("Groups.Grouping"))
            {
                FriendlyName = Layout.SelectSingleNode("FriendlyName").InnerText;
                ID = Layout.Attributes.GetNamedItem("id").Value.ToLower();
                result.Add(ID, FriendlyName);
            }

            return result;
        }

        /// <summary>
        /// Picks the matching FSSettings path property. Any other FSVersion value gives an empty
        /// string, and the callers' paths then begin with \autogen.
        /// </summary>
        private static string GetFSFolder(FSVersion version)
        {
            FSSettings fsSettings = new FSSettings();

            string fsFolder;
            if (version == FSVersion.FS2004)
            {
                fsFolder = fsSettings.FS2004Path;
            }
            else if (version == FSVersion.FSX)
            {
                fsFolder = fsSettings.FSXPath;
            }
            else if (version == FSVersion.Prepar3D) 
            {
                fsFolder = fsSettings.P3DPath;
            }
            else if (version == FSVersion.Prepar3Dv2)
            {
                fsFolder = fsSettings.P3Dv2Path;
            }
            else
                return string.Empty;
            return fsFolder;
        }

        /// <summary>
        /// readXml ends true only when the plain RoofDescriptions.xml was chosen. It stays false
        /// for the .spb route and when neither file exists. It is set before parsing, so a failed
        /// XML parse still leaves it true while the returned dictionary is empty.
        /// </summary>
        public static Dictionary<string, string> ParseRoofDict(FSVersion version, out bool readXml)
        {
            readXml = false;
            try
            {
                string fsFolder = GetFSFolder(version);

                // first check if there is a SPB file
                string spbFileRoofs = fsFolder + @"\autogen\RoofDescriptions.spb";

                // The .spb file wins whenever it exists; the .xml beside it is then never looked
                // at, even if the conversion fails.
                if (File.Exists(spbFileRoofs))
                {
                    // extract SPB file
                    string tmpSPBFileRoofs = Path.GetTempPath() + @"scenProc\RoofDescriptions.spb";
                    string tmpXMLFileRoofs = Path.GetTempPath() + @"scenProc\RoofDescriptions.xml";
                    // The copy overwrites an earlier temp file. The scenProc folder under the temp
                    // path is not created here, so if it is absent File.Copy throws and the method
                    // returns an empty dictionary.
                    File.Copy(spbFileRoofs, tmpSPBFileRoofs, true);
                    // Runs the external converter and blocks until it exits, so the XML it writes
                    // exists before ParseRoofDescriptions loads it.
                    spb2xml.ExtractXML(tmpSPBFileRoofs, tmpXMLFileRoofs, fsFolder);
                    
                    // parse roof xml
                    return ParseRoofDescriptions(tmpXMLFileRoofs);

                }
                else
                {
                    // no SPB file, just read XML
                    string xmlFileRoofs = fsFolder + @"\autogen\RoofDescriptions.xml";
                    if (File.Exists(xmlFileRoofs))
                    {
                        readXml = true;
                        return ParseRoofDescriptions(xmlFileRoofs);
                    }
                }

            }
            catch { }

            // Reached when neither file exists or any step above threw.
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Follows the same pattern over Autogen.AutogenGroupings, except that ids keep their
        /// original case, so keys from this table must be matched exactly. Repeated ids still
        /// throw.
        /// </summary>
        private static Dictionary<string, string> ParseAutogenDescriptionXML(string xml)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(xml);

            XmlElement root = xmlDocument.DocumentElement;
            XmlNode groupings = root.SelectSingleNode("Autogen.AutogenGroupings");

            string FriendlyName;
            string ID;

            // parse list of layouts/densities
            foreach (XmlNode Layout in groupings.SelectNodes("Grouping"))
            {
                FriendlyName = Layout.SelectSingleNode("FriendlyName").InnerText;
                ID = Layout.Attributes.GetNamedItem("id").Value;
                result.Add(ID, FriendlyName);
            }
            // parse list of layouts/densities (Prepar3D has a different tag name)
            foreach (XmlNode Layout in groupings.SelectNodes("Groups.Grouping"))
            {
                FriendlyName = Layout.SelectSingleNode("FriendlyName").InnerText;
                ID = Layout.Attributes.GetNamedItem("id").Value;
                result.Add(ID, FriendlyName);
            }

            return result;
        }

        /// <summary>
        /// Uses the same .spb-then-.xml order and the same readXml rules as ParseRoofDict, applied
        /// to the AutogenDescriptions files.
        /// </summary>
        public static Dictionary<string, string> ParseTerrainClassDict(FSVersion version, out bool readXml)
        {
            readXml = false;
            try
            {
                string fsFolder = GetFSFolder(version);

                // first check if there is a SPB file
                string spbFileClass = fsFolder + @"\autogen\AutogenDescriptions.spb";

                if (File.Exists(spbFileClass))
                {
                    // extract SPB file
                    string tmpSPBFileClass = Path.GetTempPath() + @"scenProc\AutogenDescriptions.spb";
                    string tmpXMLFileClass = Path.GetTempPath() + @"scenProc\AutogenDescriptions.xml";
                    File.Copy(spbFileClass, tmpSPBFileClass, true);
                    spb2xml.ExtractXML(tmpSPBFileClass, tmpXMLFileClass, fsFolder);
                    
                    // parse class xml
                    return ParseAutogenDescriptionXML(tmpXMLFileClass);
                }
                else
                {
                    // no SPB file, just read XML
                    string xmlFileClass = fsFolder + @"\autogen\AutogenDescriptions.xml";
                    if (File.Exists(xmlFileClass))
                    {
                        readXml = true;
                        return ParseAutogenDescriptionXML(xmlFileClass);
                    }
                }
            }
            catch { }

            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Handles polyline building profiles and their Regionalization groups the same way as the
        /// roof parser, lowercasing ids. A profile and a group sharing an id therefore throw.
        /// </summary>
        private static Dictionary<string, string> ParseExtrusions(string xml)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(xml);

            XmlElement root = xmlDocument.DocumentElement;
            XmlNode Dir = root.SelectSingleNode("Extrusions.PolylineBuildings");

            XmlNode Friendly;
            string FriendlyName;
            string ID;
            XmlNode layouts;

            // parse list of layouts
            foreach (XmlNode Layout in Dir.SelectNodes("PolylineBuildingProfile"))
            {
                Friendly = Layout.SelectSingleNode("FriendlyName");
                if (Friendly == null)
                {
                    // Prepar3D
                    Friendly = Layout.SelectSingleNode("Groups.FriendlyName");
                }
                FriendlyName = Friendly.InnerText;
                ID = Layout.Attributes.GetNamedItem("id").Value.ToLower();
                result.Add(ID, FriendlyName);
            }

            layouts = root.SelectSingleNode("Extrusions.PolylineBuildingGroups");

            // parse list of layout groups
            foreach (XmlNode Layout in layouts.SelectNodes("Regionalization"))
            {
                FriendlyName = Layout.SelectSingleNode("FriendlyName").InnerText;
                ID = Layout.Attributes.GetNamedItem("id").Value.ToLower();
                result.Add(ID, FriendlyName);
            }
            // parse list of layout groups (Prepar3D has a different tag name)
            foreach (XmlNode Layout in layouts.SelectNodes("Groups.Regionalization"))
            {
                FriendlyName = Layout.SelectSingleNode("FriendlyName").InnerText;
                ID = Layout.Attributes.GetNamedItem("id").Value.ToLower();
                result.Add(ID, FriendlyName);
            }

            return result;
        }

        /// <summary>
        /// Uses the same sequence as ParseRoofDict for the Extrusions files, including the temp
        /// copy and the readXml rules.
        /// </summary>
        public static Dictionary<string, string> ParseExtrusionDict(FSVersion version, out bool readXml)
        {
            readXml = false;
            try
            {
                string fsFolder = GetFSFolder(version);

                // first check if there is a SPB file
                string spbFile = fsFolder + @"\autogen\Extrusions.spb";

                if (File.Exists(spbFile))
                {
                    // extract SPB file
                    string tmpSPBFile = Path.GetTempPath() + @"scenProc\Extrusions.spb";
                    string tmpXMLFile = Path.GetTempPath() + @"scenProc\Extrusions.xml";
                    File.Copy(spbFile, tmpSPBFile, true);
                    spb2xml.ExtractXML(tmpSPBFile, tmpXMLFile, fsFolder);
                    
                    // parse xml
                    return ParseExtrusions(tmpXMLFile);
                }
                else
                {
                    // no SPB file, just read XML
                    string xmlFile = fsFolder + @"\autogen\Extrusions.xml";
                    if (File.Exists(xmlFile))
                    {
                        readXml = true;
                        return ParseExtrusions(xmlFile);
                    }
                }

            }
            catch { }

            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Reads Autogen\default.xml directly, with no .spb step and no readXml flag. Any version
        /// other than FS2004, Prepar3D and Prepar3Dv2 falls to the FSXPath branch. A missing file
        /// returns the empty result rather than throwing.
        /// </summary>
        public static Dictionary<string, string> ParseObjectDict(FSVersion version)
        {
            try
            {
                Dictionary<string, string> result = new Dictionary<string, string>();

                XmlDocument xmlDocument = new XmlDocument();
                XmlElement root;

                FSSettings fsSettings = new FSSettings();

                string fsFolder;
                if (version == FSVersion.FS2004)
                {
                    fsFolder = fsSettings.FS2004Path + @"\Autogen\default.xml";
                }
                else if (version == FSVersion.Prepar3D)
                {
                    fsFolder = fsSettings.P3DPath + @"\Autogen\default.xml";
                }
                else if (version == FSVersion.Prepar3Dv2)
                {
                    fsFolder = fsSettings.P3Dv2Path + @"\Autogen\default.xml";
                }
                else
                {
                    fsFolder = fsSettings.FSXPath + @"\Autogen\default.xml";
                }

                if (File.Exists(fsFolder))
                {
                    xmlDocument.Load(fsFolder);

                    root = xmlDocument.DocumentElement;

                    // Classes are gathered from every REGION. A class listed in several regions
                    // keeps the name from the first one seen, because ContainsKey skips the later
                    // ones.
                    foreach (XmlNode region in root.SelectNodes("REGION"))
                    {
                        foreach (XmlNode classes in region.SelectNodes("CLASS"))
                        {
                            string name = classes.SelectSingleNode("NAME").InnerText;
                            string guid = classes.SelectSingleNode("GUID").InnerText.ToLower();
                            // The lowercased GUID goes through GUIDConverter.FS2004toFSX and is
                            // wrapped in braces by the escaped format: a converted value abc
                            // becomes the key {abc}.
                            string guid2 = string.Format("{{{0}}}", GUIDConverter.FS2004toFSX(guid));

                            if (!result.ContainsKey(guid2))
                            {
                                result.Add(guid2, name);
                            }
                        }
                    }
                }

                return result;
            }
            catch
            {
                return new Dictionary<string, string>();
            }
        }


    }
}
