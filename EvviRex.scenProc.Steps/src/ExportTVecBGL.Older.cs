/*
 * Exports terrain vector features per grid cell to BGL files. The vector types come from a fixed
 * list. For each cell with any TVECTYPE feature, each type present gets an XML attribute
 * description and a shapefile in a per-cell temp folder. The shp2vec tool compiles that folder,
 * and the resulting .bgl files are copied to the output folder with an optional prefix. Licensed
 * installs may also name files after QMID cells and place them in QMID-named folders. The two
 * fields passed between methods are appendCells, set in Process and read by CompileBGL, and
 * xmlWriter, opened in WriteXML and used by WriteXmlAttributeBlock.
 */
using System;
using System.IO;
using System.Collections.Generic;
using EvviRex.ObjectConverter;
using EvviRex.ObjectWriter;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;
using EvviRex.ObjectModel3D;
using EvviRex.Coordinates;
using EvviRex.Interfaces;
using System.Diagnostics;
using EvviRex.Autogen;
using EvviRex.LicenseHelper;

namespace EvviRex.scenProc.Steps
{
    public class ExportTVecBGL : ProcStep
    {
        /// <summary>
        /// Only open during a WriteXML call, which closes it; Clean drops the reference.
        /// </summary>
        StreamWriter xmlWriter;
        /// <summary>
        /// Set to true at the start of each Process call; REPLACECELLS clears it. CompileBGL turns
        /// it into the -ADDTOCELLS argument.
        /// </summary>
        bool appendCells;
        /// <summary>
        /// Read once at construction. It controls both the options help text and whether NAME and
        /// FOLDER options are parsed at all.
        /// </summary>
        readonly bool licensed;

        /// <summary>
        /// The list sets the order types are written per cell. Every entry needs a prefixDict key,
        /// or the lookup when building the file path throws KeyNotFoundException, and a WriteXML
        /// case, or its AttributeSet is left empty.
        /// </summary>
        readonly List<string> vectorTypes = new List<string>()
        {
            "ROAD", "RAILROAD", "UTILITY", "AIRPORTBOUND", "EXCLUSION", "FREEWAYTRAFFIC", "PARK", "SHORELINE", "STREAM", "WATERPOLY", "WATERPOLYGPS"
        };

        /// <summary>
        /// Maps each vector type to the three-letter stem placed before the base name in the
        /// shapefile and XML names.
        /// </summary>
        readonly Dictionary<string, string> prefixDict = new Dictionary<string, string>()
        {
            { "ROAD", "rdx" }, { "RAILROAD", "rrx" }, { "UTILITY", "utx" }, { "AIRPORTBOUND", "flx" }, { "EXCLUSION", "exx" }, { "FREEWAYTRAFFIC", "fwx" }, { "PARK", "pkx" }, { "SHORELINE", "hlx" }, { "STREAM", "stx" }, { "WATERPOLY", "hpx" }, { "WATERPOLYGPS", "hgx" }
        };

        public ExportTVecBGL() :
            base("Export terrain vector features to BGL file.", new int[] { 2, 3, 4 })
        {
            // Whether the QMID options are available is decided here, once per step instance.
            licensed = LicenseValidator.Instance.ContainsProductFeature(ProductFeatures.QMIDOptions);
            AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to save the BGL files to.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Basename of the output BGL files.");
            if (licensed)
            {
                AddArgumentDefinition(StepArgumentType.ExportTerrainVectorOptions, "options", "Optional options. Possible values: REPLACECELLS to specify the terrain vectors should replace instead of append to existing scenery. QMID4FOLDER specifies that the output BGL files should be organised in folders with QMID4 names. QMID7NAME specifies that the BGL files should have the name of hte QMID7 cell.");
            } else
            {
                AddArgumentDefinition(StepArgumentType.ExportTerrainVectorOptions, "options", "Optional options. Possible values: REPLACECELLS to specify the terrain vectors should replace instead of append to existing scenery.");
            }
            AddArgumentDefinition(StepArgumentType.String, "prefix", "Prefix to use for the BGL file names.");
        }

        /// <summary>
        /// Drops the writer reference between runs; WriteXML always creates a new one.
        /// </summary>
        public override void Clean()
        {
            xmlWriter = null;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string outputFolder = StripQuotes(arguments[0]);
            string outputBaseName = StripQuotes(arguments[1]);
            int qmid7Index = 0;
            int qmid4Index = 0;

            // set arguments
            appendCells = true;
            // Options are split on ';'. REPLACECELLS must match exactly. Licensed installs also
            // read any option ending in NAME as the QMID naming level and any option ending in
            // FOLDER as the folder level. Without a license those options are ignored and both
            // levels stay 0. A later option of the same kind overrides an earlier one.
            if (arguments.Length > 2)
            {
                string[] optionList = arguments[2].Split(';');
                foreach (string option in optionList)
                {
                    if (option == "REPLACECELLS")
                    {
                        appendCells = false;
                    }
                    else if (licensed && option.EndsWith("NAME"))
                    {
                        qmid7Index = StepArgument.ExtractQMID(option);
                    }
                    else if (licensed && option.EndsWith("FOLDER"))
                    {
                        qmid4Index = StepArgument.ExtractQMID(option);
                    }
                }
            }

            string prefix = string.Empty;
            // The prefix is optional and defaults to empty, which leaves copied BGL names
            // unchanged.
            if (arguments.Length > 3) prefix = arguments[3];

            var settings = new ObjectWriterSettingsWrapper();
            string shp2vecPath = settings.shp2vecPath;

            // Checks that the compiler exists before any temp folder is made; CompileBGL reads the
            // same setting again for the actual run.
            if (!File.Exists(shp2vecPath))
            {
                RaiseEventLogMessage("shp2vec path not specified, please set it in the options", EventLogLevel.Error);
                return;
            }

            // This filter decides whether a cell has any terrain vector features at all. It is
            // also reused when checking other cells for QMID name clashes.
            FilterEvaluator filter = new FilterEvaluator("TVECTYPE=\"*\"", FilterEvaluator.FilterObjectType.Feature);
            Dictionary<string, FilterEvaluator> typeFilters = new Dictionary<string, FilterEvaluator>();
            foreach (string vectorType in vectorTypes)
            {
                // One filter per type is built once here and reused for every cell.
                typeFilters.Add(vectorType, new FilterEvaluator($"TVECTYPE={vectorType}", FilterEvaluator.FilterObjectType.Feature));
            }

            foreach (GridCell cell in cells)
            {
                List<BaseFeature> feats = cell.FilteredFeatures(filter);

                int cellIndex = cells.IndexOf(cell);
                // Cells with no matching features get no temp folder, no compile and no output.
                if (feats.Count > 0)
                {
                    string cellBaseName;
                    // A QMID level above zero names the output after the QMID cell at the cell
                    // centre; cells that share it and their folder get an index suffix below.
                    if (qmid7Index > 0)
                    {
                        cellBaseName = TerrainLOD.QMIDName(cell.GetBoundingBox().Center, qmid7Index);
                    } else
                    {
                        cellBaseName = outputBaseName;
                    }

                    string writeFolder;
                    if (qmid4Index > 0)
                    {
                        // The folder becomes outputFolder\<QMID name>\scenery, taken at the cell's
                        // centre. For example, "out" gives "out\<name>\scenery", and cells in the
                        // same QMID cell share that folder.
                        writeFolder = string.Format("{0}\\{1}\\scenery", outputFolder, TerrainLOD.QMIDName(cell.GetBoundingBox().Center, qmid4Index));
                    } else
                    {
                        writeFolder = outputFolder;
                    }

                    string buildFolder = CreateTempFolder(cellIndex);

                    string cellOutputBaseName = cellBaseName;
                    // Without QMID naming, every cell gets its index once there is more than one
                    // cell, even cells whose siblings have no features. With QMID naming, only a
                    // clash adds the suffix: if cells 0 and 3 both have features and the same name
                    // and folder, they become "name_0" and "name_3".
                    if ((qmid7Index == 0 && cells.Count > 1) || (qmid7Index > 0 && cells.Exists(other => other != cell && other.FilteredFeatures(filter).Count > 0
                        && TerrainLOD.QMIDName(other.GetBoundingBox().Center, qmid7Index) == cellBaseName
                        && (qmid4Index <= 0 || TerrainLOD.QMIDName(other.GetBoundingBox().Center, qmid4Index) == TerrainLOD.QMIDName(cell.GetBoundingBox().Center, qmid4Index)))))
                    {
                        cellOutputBaseName += "_" + cellIndex.ToString();
                    }


                    foreach (string vectorType in vectorTypes)
                    {
                        List<BaseFeature> vecfeats = cell.FilteredFeatures(typeFilters[vectorType]);
                        if (vecfeats.Count > 0)
                        {
                            // Only WATERPOLY and AIRPORTBOUND shapefiles are written as 3D.
                            bool is3D = (vectorType == "WATERPOLY" || vectorType == "AIRPORTBOUND");
                            // The path is the build folder, then the type stem, then cellBaseName
                            // rather than the suffixed output name. For example, ROAD in build
                            // folder B with base "area" for cell 2 without QMID naming gives
                            // B\rdxarea_2. The .xml and .shp files share this stem.
                            string filkePath = string.Format("{1}\\{2}{0}", cellBaseName, buildFolder, prefixDict[vectorType]);
                            if (qmid7Index == 0)
                            {
                                filkePath += "_" + cellIndex.ToString();
                            }

                            string xmlFilePath = filkePath + ".xml";
                            string shapeFilePath = filkePath + ".shp";
                            WriteXML(xmlFilePath, vectorType);
                            WriteSHP(vecfeats, shapeFilePath, is3D);
                        }
                    }

                    // The compile needs every XML and shapefile for this cell to be written and
                    // closed first, so it runs after the type loop.
                    CompileBGL(cellOutputBaseName, buildFolder);
                    // Copying happens before the temp folder is deleted, because the .bgl files
                    // exist only in the build folder.
                    MoveBGL(buildFolder, writeFolder, prefix);
                    RemoveTempFolder(cellIndex);
                }
            }
        }

        /// <summary>
        /// Creates the destination if needed, then copies every .bgl from the build folder with the
        /// prefix in front of its name, overwriting existing files. For example, prefix "x_" turns
        /// "area.bgl" into "out\x_area.bgl". A locked destination file is logged and skipped, and
        /// the remaining files are still copied.
        /// </summary>
        private void MoveBGL(string fromFolder, string toFolder, string prefix)
        {
            if (!Directory.Exists(toFolder)) Directory.CreateDirectory(toFolder);
            string[] bglFiles = Directory.GetFiles(fromFolder, "*.bgl");
            foreach (string bglFile in bglFiles)
            {
                string newFileName = $"{toFolder}\\{prefix}{Path.GetFileName(bglFile)}";
                if (FileLocked.IsFileLocked(newFileName, FileAccess.Write))
                {
                    RaiseEventLogMessage("File locked unable to write: " + newFileName, EventLogLevel.Error);
                    continue;
                }
                File.Copy(bglFile, newFileName, true);
            }
        }

        /// <summary>
        /// The same index always yields the same "cell&lt;index&gt;" path under the temp root, so
        /// create, compile and remove all refer to one folder.
        /// </summary>
        private string BuildFolder(int index)
        {
            return TempFolder.TempFolderPath(String.Format("cell{0}", index));
        }

        /// <summary>
        /// An existing folder for the index is reused as is rather than recreated.
        /// </summary>
        private string CreateTempFolder(int index)
        {
            string folder = BuildFolder(index);
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Deletes the folder recursively. Directory.Delete throws if the folder no longer exists.
        /// </summary>
        private void RemoveTempFolder(int index)
        {
            Directory.Delete(BuildFolder(index), true);
        }

        /// <summary>
        /// Writes the features through OGR as an ESRI Shapefile with layer name "terrain_vec"; is3D
        /// is passed through to the writer.
        /// </summary>
        private void WriteSHP(List<BaseFeature> feats, string filename, bool is3D)
        {
            var ogr = new ExportOGR();
            ogr.OGRWriteFeatures(feats, filename, "terrain_vec", "ESRI Shapefile", is3D);
        }

        /// <summary>
        /// Writes the attribute description the compiler reads next to each shapefile. The clip
        /// level is 15 for FREEWAYTRAFFIC and 11 for all other types. The writer is closed at the
        /// end so the file is complete before the compiler runs.
        /// </summary>
        private void WriteXML(string filename, string vectorType)
        {
            xmlWriter = new StreamWriter(filename);
            xmlWriter.WriteLine("<?xml version=\"1.0\"?>");
            xmlWriter.WriteLine("<metadata xml:lang=\"en\">");
            xmlWriter.WriteLine("<FlightSim>");
            xmlWriter.WriteLine("<Geometry clipLevel=\"{0}\"></Geometry>", vectorType == "FREEWAYTRAFFIC" ? 15 : 11);
            xmlWriter.WriteLine("<AttributeSet>");
            // Most types get their own block with a Uuid field plus the shared Texture block.
            // FREEWAYTRAFFIC gets lane and direction fields and no Texture block, WATERPOLYGPS has
            // no Texture block, and WATERPOLY adds a Slope block. A type not listed gets an empty
            // AttributeSet.
            switch (vectorType)
            {
                case "ROAD":
                    WriteXmlAttributeBlock("Roads", "{560FA8E6-723D-407D-B730-AE08039102A5}", "Uuid", "GUID", null, null, null, null);
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID", null, null, null, null);
                    break;
                case "RAILROAD":
                    WriteXmlAttributeBlock("Railways", "{33239EB4-D2B8-46F5-98AB-47B3D0922E2A}", "Uuid", "GUID", null, null, null, null);
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID", null, null, null, null);
                    break;
                case "UTILITY":
                    WriteXmlAttributeBlock("Utilities", "{C7ACE4AE-871D-4938-8BDC-BB29C4BBF4E3}", "Uuid", "GUID", null, null, null, null);
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID", null, null, null, null);
                    break;
                case "AIRPORTBOUND":
                    WriteXmlAttributeBlock("AirportBounds", "{359C73E8-06BE-4FB2-ABCB-EC942F7761D0}", "Uuid", "GUID", null, null, null, null);
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID", null, null, null, null);
                    break;
                case "EXCLUSION":
                    WriteXmlAttributeBlock("Exclusions", "{AC39CDCB-DB78-4628-9A7C-051DA7AC864A}", "Uuid", "GUID", null, null, null, null);
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID", null, null, null, null);
                    break;
                case "FREEWAYTRAFFIC":
                    WriteXmlAttributeBlock("FreewayTrafficRoads", "{54B91ED8-BC02-41B7-8C3B-2B8449FF85EC}", "Uuid", "GUID", "NumberOfLanes", "UINT8", "TrafficDirection", "CHAR");
                    break;
                case "PARK":
                    WriteXmlAttributeBlock("Parks", "{91CB4A9B-9398-48E6-81DA-70AEA3295914}", "Uuid", "GUID", null, null, null, null);
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID", null, null, null, null);
                    break;
                case "SHORELINE":
                    WriteXmlAttributeBlock("Shorelines", "{0CBC8FAD-DF73-40A1-AD2B-FE62F8004F6F}", "Uuid", "GUID", null, null, null, null);
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID", null, null, null, null);
                    break;
                case "STREAM":
                    WriteXmlAttributeBlock("Streams", "{714BF912-F9DF-467E-80AE-28EB27374DBD}", "Uuid", "GUID", null, null, null, null);
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID", null, null, null, null);
                    break;
                case "WATERPOLY":
                    WriteXmlAttributeBlock("WaterPolies", "{956A42AD-EC8A-41BE-B7CB-C68B5FF1727E}", "Uuid", "GUID", null, null, null, null);
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID", null, null, null, null);
                    WriteXmlAttributeBlock("Slope", "{CEB07D86-3605-44BE-B48A-97F8D01B74DE}", "SlopeX", "FLOAT32", "SlopeY", "FLOAT32", null, null);
                    break;
                case "WATERPOLYGPS":
                    WriteXmlAttributeBlock("WaterPoliesGPS", "{EA0C44F7-01DE-4D10-97EB-FB5510EB7B72}", "Uuid", "GUID", null, null, null, null);
                    break;
            }
            xmlWriter.WriteLine("</AttributeSet>");
            xmlWriter.WriteLine("</FlightSim>");
            xmlWriter.WriteLine("</metadata>");
            xmlWriter.Close();
        }

        /// <summary>
        /// The first field is always written. The second and third are written only when their
        /// names are non-null, each paired with its own type.
        /// </summary>
        private void WriteXmlAttributeBlock(string name, string guid, string fieldName, string fieldType, string fieldName2 = null, string fieldType2 = null, string fieldName3 = null, string fieldType3 = null)
        {
            xmlWriter.WriteLine("<AttributeBlock name=\"{0}\" guid=\"{1}\">", name, guid);
            xmlWriter.WriteLine("<Field name=\"{0}\" type=\"{1}\" />", fieldName, fieldType);
            if (fieldName2 != null) xmlWriter.WriteLine("<Field name=\"{0}\" type=\"{1}\" />", fieldName2, fieldType2);
            if (fieldName3 != null) xmlWriter.WriteLine("<Field name=\"{0}\" type=\"{1}\" />", fieldName3, fieldType3);
            xmlWriter.WriteLine("</AttributeBlock>");
        }

        /// <summary>
        /// Runs shp2vec inside the build folder, so "." as the first argument refers to that
        /// folder. The quoted base name sets the output name, and -ADDTOCELLS is added unless
        /// REPLACECELLS was given.
        /// </summary>
        private void CompileBGL(string basename, string compilePath)
        {
            var settings = new ObjectWriterSettingsWrapper();
            string shp2vecPath = settings.shp2vecPath;

            using (var process = new Process())
            {
                process.StartInfo.WorkingDirectory = compilePath;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.FileName = shp2vecPath;
                process.StartInfo.Arguments += string.Format(". \"{0}\"", basename);
                if (appendCells)
                {
                    process.StartInfo.Arguments += " -ADDTOCELLS";
                }
                process.StartInfo.CreateNoWindow = true;

                // Both output streams go to one handler that forwards each line to the debug log.
                process.OutputDataReceived += new DataReceivedEventHandler(ProcessOutputHandler);
                process.ErrorDataReceived += new DataReceivedEventHandler(ProcessOutputHandler);

                process.Start();
                // Asynchronous reading must start after Start. Reading both redirected streams
                // this way keeps the tool from blocking on a full pipe while WaitForExit waits.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                process.WaitForExit();
            }
        }

        /// <summary>
        /// At the end of each stream Data is null. Null and empty lines are skipped so only real
        /// output reaches the log.
        /// </summary>
        private void ProcessOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            if (!String.IsNullOrEmpty(outLine.Data)) RaiseEventLogMessage(outLine.Data, EventLogLevel.Debug);
        }
    }
}
