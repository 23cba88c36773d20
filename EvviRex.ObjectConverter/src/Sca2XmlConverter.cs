using EvviRex.Object.DataModel;
using EvviRex.Object.Reader;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace EvviRex.ObjectConverter
{
    //! Converts a sca file to an xml file
    /*!
     * \details This class uses the ScasmReader class to read the sca file into a list of ScasmCommands. All commands of type macro are converted.
     * It scans the modelfolder for FSX models (mdl files) and stores the guids. For each entry in the list the guid is mined from one of the 3 folowing sources:
     * -# The mdl file name is found in the mdl file table
     * -# The API file name is found in the mdl file table
     * -# A guid of all 0's is used and the entry is not written
     */
    public class Sca2XmlConverter
    {
        /// <summary>
        /// Resolves a possibly 8.3 short path to its long form, so the long API name can be matched
        /// against mdl model names.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetLongPathName([MarshalAs(UnmanagedType.LPTStr)] string path,
                                         [MarshalAs(UnmanagedType.LPTStr)] StringBuilder longPath,
                                         int longPathLength);

        //! Converts the sca file to an xml file (FSX)
        /*!
         * \param scafile the input scafile
         * \param xmlfile the outputfile
         * \param mdlfolder the location of the FSX mdl files
         * \param apifolder the location of the FS2004 API files
         */
        public void ConvertSCA2XML(string scafile, string xmlfile, string mdlfolder, string apifolder, ObjectReaderFactory objectReaderFactory)
        {
            ObjectReader mdlReader = objectReaderFactory.CreateReader(ObjectReaderType.MDL);
            Dictionary<string, string> mdlFiles = new Dictionary<string, string>();
            // Each mdl is expected to hold one model; its lower-case name keys its guid, and a
            // duplicate name replaces the earlier entry.
            foreach (string singleMdl in Directory.GetFiles(mdlfolder, "*.mdl"))
            {
                Scenery sceneryFile = mdlReader.Read(singleMdl, null);
                mdlFiles[sceneryFile.ObjectModelList[0].Name.ToLower()] = sceneryFile.ObjectModelList[0].GUID.ToString();
            }

            // The cast yields null if the factory does not return a ScasmReader, which then throws
            // on the next line.
            ScasmReader sr = objectReaderFactory.CreateReader(ObjectReaderType.SCASM) as ScasmReader;
            List<ScasmCommand> commandList = sr.ReadScasmFile(scafile);

            using (StreamWriter sw = new StreamWriter(xmlfile, false))            // Prepare the XML file
            {
                sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                sw.WriteLine("<FSData version=\"9.0\">");
                sw.WriteLine();

                foreach (ScasmCommand command in commandList)                      //For each SCA entry
                {
                    // Only Macro commands produce output; all other commands are ignored.
                    if (command.Command == "Macro")
                    {
                        string filename = command.Arguments[0];
                        // Colons in the SCASM coordinates become spaces, giving degree, minute and
                        // second fields separated by spaces in the XML.
                        string latitude = command.Arguments[1].Replace(":", " ");
                        string longitude = command.Arguments[2].Replace(":", " ");
                        // Index 3 is not used; index 4 is taken as the scale and index 5 as the
                        // heading.
                        string scale = command.Arguments[4];
                        string heading = command.Arguments[5];
                        string guid;
                        string shortFileName = (Path.GetFileNameWithoutExtension(filename)).ToLower();        // Retrieve the guid in one of the 3 folowing ways
                        // A direct match of the macro file name against the mdl model names is
                        // tried first.
                        if (mdlFiles.ContainsKey(shortFileName))
                        {
                            guid = mdlFiles[shortFileName];
                        }
                        else if (File.Exists(Path.Combine(apifolder, Path.GetFileName(filename))))
                        {
                            // Paths longer than the 255-character buffer are not resolved, leaving
                            // the builder empty, so its name finds no match.
                            StringBuilder longPath = new StringBuilder(255);
                            GetLongPathName(Path.Combine(apifolder, Path.GetFileName(filename)), longPath, longPath.Capacity);
                            shortFileName = (Path.GetFileNameWithoutExtension(longPath.ToString())).ToLower();

                            if (mdlFiles.ContainsKey(shortFileName))
                            {
                                guid = mdlFiles[shortFileName];
                            }
                            else
                            {
                                guid = (Guid.Empty).ToString();
                            }
                        }
                        else
                        {
                            guid = (Guid.Empty).ToString();
                        }

                        // Entries without a resolved guid are dropped rather than written with an
                        // empty guid.
                        if (guid != (Guid.Empty).ToString())                                // Only write object with guid (speed up)
                        {
                            sw.WriteLine("<SceneryObject lat=\"{0}\" lon=\"{1}\" alt=\"0.0\" pitch=\"0.0\" bank=\"0.0\" heading=\"{2}\" imageComplexity=\"VERY_SPARSE\" altitudeIsAgl=\"TRUE\">", latitude, longitude, heading);
                            // The doubled braces write literal braces around the guid, for example
                            // {ABCD...}, in upper case.
                            sw.WriteLine("<LibraryObject name=\"{{{0}}}\" scale=\"{1}\"/>", guid.ToUpper(), scale);
                            sw.WriteLine("</SceneryObject>");                               // Write it to the xml file
                            sw.WriteLine();
                        }
                    }
                }

                sw.WriteLine("</FSData>");                                              // Close the xml file
                sw.Close();
            }
        }
    }
}
