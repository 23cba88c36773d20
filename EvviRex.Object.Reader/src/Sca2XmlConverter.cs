/*
 * Converts a SCASM placement file into a BGLComp XML placement file whose FSData root is the one
 * XmlReader accepts. It first reads every MDL in the model folder through the Mdlx reader to build
 * a map from lower-cased model name to GUID string. It then parses the SCA file with ScasmReader
 * and writes a SceneryObject holding a LibraryObject for each Macro command whose file name
 * resolves to a GUID in that map. The output file is created or overwritten.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader.Scasm;
using System.Runtime.InteropServices;

namespace EvviRex.Object.Reader
{
    public static class Sca2XmlConverter
    {
        /// <summary>
        /// Windows API that expands a short path to its long form; below it recovers the long file
        /// name of a macro file found in apifolder.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetLongPathName(
          [MarshalAs(UnmanagedType.LPTStr)]
           String path,
          [MarshalAs(UnmanagedType.LPTStr)]
              StringBuilder longPath,
          int longPathLength
         );

        /// <summary>
        /// Writes an XML placement file with one SceneryObject per Macro command whose model name
        /// matches a model in mdlfolder; unmatched macros are dropped.
        /// </summary>
        public static void ConvertSCA2XML(string scafile, string xmlfile, string mdlfolder, string apifolder, ObjectReaderFactory objectReaderFactory)
        {            
            //Read mdl guids
            ObjectReader mdlReader = objectReaderFactory.CreateReader(ObjectReaderType.Mdlx);
            Dictionary<string, string> guidDict = new Dictionary<string, string>();
            // Only the top level of mdlfolder is searched, since GetFiles with a pattern does not
            // recurse.
            string[] mdlFiles = System.IO.Directory.GetFiles(mdlfolder, "*.mdl");
            foreach (string mdlFile in mdlFiles)
            {
                // Each MDL must yield at least one model, because index 0 is read for the name and
                // GUID.
                Scenery mdlScenery = mdlReader.Read(mdlFile, null);
                // Keys are lower-cased model names; a later model of the same name wins.
                guidDict[mdlScenery.ObjectModelList[0].Name.ToLower()] = mdlScenery.ObjectModelList[0].Guid.ToString();
            }
            //Read sca
            ScasmReader scaReader = objectReaderFactory.CreateReader(ObjectReaderType.Scasm) as ScasmReader;
            List<ScasmCommand> commandList = scaReader.ReadScasmFile(scafile);
            StreamWriter writer = new StreamWriter(xmlfile, false);
            writer.WriteLine(@"<?xml version=""1.0"" encoding=""UTF-8""?>");
            writer.WriteLine(@"<FSData version=""9.0"">");
            writer.WriteLine(@"");
            foreach (ScasmCommand command in commandList)
            {
                //Create file
                if (command.Command == "Macro")
                {
                    // Macro arguments are positional: 0 is the file, 1 and 2 latitude and
                    // longitude, 4 scale and 5 heading.
                    string fileName = command.Arguments[0];
                    // Colons in coordinates become spaces for the placement file.
                    string latitude = command.Arguments[1].Replace(':', ' ');
                    string longitude = command.Arguments[2].Replace(':', ' ');
                    string scale = command.Arguments[4];
                    string heading = command.Arguments[5];
                    string guid;
                    // The lookup key is the file name without extension, lower-cased, so
                    // "Hangar.API" becomes "hangar".
                    string fileWithoutExtension = Path.GetFileNameWithoutExtension(fileName).ToLower();
                    if (guidDict.ContainsKey(fileWithoutExtension))
                    {
                        guid = guidDict[fileWithoutExtension];
                    }                    
                    else
                    {
                        //Resolve case sensitive name file
                        if (File.Exists(Path.Combine(apifolder, Path.GetFileName(fileName))))
                        {
                            // The 255-character capacity is also passed as the buffer length to
                            // GetLongPathName.
                            System.Text.StringBuilder longPath = new StringBuilder(255);
                            GetLongPathName(Path.Combine(apifolder, Path.GetFileName(fileName)), longPath, longPath.Capacity);
                            // The second lookup uses the long name, for a macro that refers to its
                            // file by a short name.
                            fileWithoutExtension = Path.GetFileNameWithoutExtension(longPath.ToString()).ToLower();
                            if (guidDict.ContainsKey(fileWithoutExtension))
                            {
                                guid = guidDict[fileWithoutExtension];
                            }
                            else
                            {
                                guid = Guid.Empty.ToString();
                            }
                            
                        }
                        else
                        {
                            guid = Guid.Empty.ToString();
                        }
                    }
                    // An empty GUID means no matching model was found, so nothing is written.
                    if (guid != Guid.Empty.ToString())
                    {
                        // Altitude, pitch and bank are fixed at zero, and XmlReader's
                        // case-insensitive boolean parse reads "TRUE" as true.
                        writer.WriteLine(@"<SceneryObject lat=""{0}"" lon=""{1}"" alt=""0.0"" pitch=""0.0"" bank=""0.0"" heading=""{2}"" imageComplexity=""VERY_SPARSE"" altitudeIsAgl=""TRUE"">", new object[] { latitude, longitude, heading });
                        // Doubled braces put literal braces round the upper-case GUID.
                        writer.WriteLine(@"<LibraryObject name=""{{{0}}}"" scale=""{1}""/>", new object[] { guid.ToUpper(), scale });
                        writer.WriteLine(@"</SceneryObject>");
                        writer.WriteLine(@"");
                    }
                }
            }
            writer.WriteLine(@"</FSData>");
            writer.Close();
        }
    }
}
