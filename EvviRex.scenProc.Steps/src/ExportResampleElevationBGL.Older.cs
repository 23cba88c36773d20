/*
 * Builds a resample elevation BGL for each grid cell that holds matching raster features. For each
 * such cell, Process saves every raster as a GeoTIFF into a temporary folder and writes a
 * resample.inf that lists those files as sources and names the output folder and base name. It
 * then closes the inf, compiles the BGL from that folder and removes the folder. The infWriter
 * field is shared between Process and the three WriteINF helpers, which must run header, then
 * sources, then footer while the writer is open. Nothing is produced when the configured resample
 * path is not an existing file.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Emgu.CV;
using Emgu.CV.Structure;


using EvviRex.Autogen;
using EvviRex.LicenseHelper;
using EvviRex.scenProc.DataModel;
using EvviRex.Coordinates;
using EvviRex.GeometryTools;
using EvviRex.ObjectWriter;
using EvviRex.Geometry;
using EvviRex.Interfaces;

namespace EvviRex.scenProc.Steps
{
    public class ExportResampleElevationBGL : ExportResampleStep
    {
        /// <summary>
        /// Writer for the current cell's resample.inf. It is replaced for each cell and is valid
        /// only between its creation in Process and the Close call.
        /// </summary>
        StreamWriter infWriter;
        public ExportResampleElevationBGL() : base("Export raster features to resample elevation BGL file.", new[] { 4 },
                                    ProductFeatures.AGN | ProductFeatures.OBJXYZ)
        {
            this.AddArgumentDefinition(StepArgumentType.Filter, "rasterFilter", "The filter to select the raster features to use.");
            this.AddArgumentDefinition(StepArgumentType.FilterOrNone, "maskFilter", "The filter to select the features to use as mask, or NONE when no mask is needed.");
            this.AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to save the BGL files to.");
            this.AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Basename of the output BGL files.");
        }

        /// <summary>
        /// Only drops the reference; it does not close the writer.
        /// </summary>
        public override void Clean()
        {
            infWriter = null;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // Build filters
            string rfilter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "RASTER");
            string mfilter = arguments[1];
            if (mfilter != "NONE")
            {
                mfilter = FilterEvaluator.LimitFilterToFeatureType(mfilter, "POLYGON");
            }

            var outFolder = StripQuotes(arguments[2]);
            var basename = StripQuotes(arguments[3]);

            ObjectWriter.ObjectWriterSettingsWrapper settings = new ObjectWriter.ObjectWriterSettingsWrapper();
            // The resample tool path comes from the object writer settings. If no file exists
            // there, the step logs an error and returns before touching any cell.
            if (!File.Exists(settings.resamplePath))
            {
                RaiseEventLogMessage("Resample path not specified, please set it in the options", EventLogLevel.Error);
                return;
            }

            RaiseEventLogMessage("Creating resample elevation BGL for raster features with filter " + rfilter, EventLogLevel.Info);

            RaiseProgressMessage(0.0, "Exporting resample elevation bgl");
            FilterEvaluator rastEval = new FilterEvaluator(rfilter);
            FilterEvaluator maskEval = null;
            if (mfilter != "NONE")
            {
                maskEval = new FilterEvaluator(mfilter);
            }

            foreach (var cell in cells)
            {
                List<BaseFeature> rfeatures = cell.FilteredFeatures(rastEval);
                List<BaseFeature> mfeatures = new List<BaseFeature>();

                if (mfilter != "NONE")
                {
                    mfeatures = cell.FilteredFeatures(maskEval);
                }

                // The cell's position in the list keys both CreateTempFolder and RemoveTempFolder,
                // so each cell gets its own folder.
                int cellIndex = cells.IndexOf(cell);

                // Cells without matching rasters get no temp folder, no inf file and no BGL.
                if (rfeatures.Count > 0)
                {
                    // create folder for the temp files
                    string tmpF = CreateTempFolder(cellIndex);

                    // create .inf file
                    infWriter = new StreamWriter(Path.Combine(tmpF, "resample.inf"));

                    int index = 0;
                    int num = rfeatures.Count;

                    // With a single raster no header is written here; WriteINFSource then emits a
                    // plain [Source] section instead.
                    WriteINFHeader(num);

                    // export raster files and write part to .inf file

                    foreach (var feature in rfeatures)
                    {
                        // Progress is index over count within this cell, and it restarts for each
                        // cell; the third of four rasters reports 0.5.
                        RaiseProgressMessage(Convert.ToDouble(index)/Convert.ToDouble(num), "Saving images for resample");
                        RasterFeature rFeature = feature as RasterFeature;             

                        // This file name must match the SourceFile line that WriteINFSource writes
                        // for the same index.
                        string filename = Path.Combine(tmpF, string.Format("elev_{0}.tif", index));

                        if (mfilter != "NONE")
                        {
                            // The mask is rendered at the raster's pixel size over its bounding
                            // box. -9999 is passed as the no-data value, matching NoDataValue in
                            // the inf.
                            Image<Gray, byte> mask = FeatureMasker.GetMaskImage(mfeatures, rFeature.Width, rFeature.Height, rFeature.GetBoundingBox(), 255, 0);

                            rFeature.SaveImage(filename, "GTiff", 1, mask, -9999f);
                        }
                        else
                        {
                            rFeature.SaveImage(filename, "GTiff", 4, null, -9999f);
                        }

                        WriteINFSource(index, num);
                        index += 1;
                    }

                    // write footer to .inf file
                    WriteINFFooter(outFolder, basename);

                    // The writer is closed before compiling so the inf is complete on disk when
                    // the BGL is built.
                    infWriter.Close();

                    CompileBGL(tmpF);

                    RemoveTempFolder(cellIndex);
                }
            }
            RaiseEventLogMessage("Finished exporting resample elevation BGL", EventLogLevel.Info);
        }

        private void WriteINFHeader(int numFeat)
        {
            if (numFeat > 1)
            {
                infWriter.WriteLine("[Source]");
                infWriter.WriteLine("Type = MultiSource");
                infWriter.WriteLine("NumberOfSources = " + numFeat);
            }
        }

        /// <summary>
        /// Multi-source sections are numbered from 1 while files are numbered from 0, so index 0 of
        /// 3 writes [Source1] pointing at elev_0.tif.
        /// </summary>
        private void WriteINFSource(int index, int count)
        {
            if (count == 1)
                infWriter.WriteLine("[Source]");
            else
                infWriter.WriteLine("[Source{0}]", index + 1);
            infWriter.WriteLine("Type                = GeoTIFF");
            infWriter.WriteLine("Layer               = Elevation");
            infWriter.WriteLine("SourceDir           = \".\"");
            infWriter.WriteLine("SourceFile          = \"elev_{0}.tif\"", index);
            infWriter.WriteLine("SampleType          = FLOAT32");
            infWriter.WriteLine("NoDataValue         = -9999");		
        }

        /// <summary>
        /// DestDir is combined with the current working directory, so a relative folder resolves
        /// there, while Path.Combine keeps an absolute folder as given.
        /// </summary>
        private void WriteINFFooter(string outFolder, string basename)
        {
            infWriter.WriteLine("[Destination]");
            infWriter.WriteLine("FractionBits        = 4");
            infWriter.WriteLine(@"DestDir             = ""{0}""", Path.Combine(Directory.GetCurrentDirectory(), outFolder));
            infWriter.WriteLine(@"DestBaseFileName    = ""{0}""", basename);     
            infWriter.WriteLine("DestFileType        = BGL");
            infWriter.WriteLine("LOD                 = Auto");
        }
    }
}
