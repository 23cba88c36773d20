/*
 * For each grid cell that has matching raster features, saves every raster as a GeoTIFF into a
 * per-cell temporary folder and writes a resample.inf there that lists those files as elevation
 * sources. It then calls CompileBgl on that folder and removes the folder. The _infWriter field is
 * shared between Process and the WriteInf helpers, so they must run in order: header, one source
 * block per raster, footer, then close. Optional mask polygons are rasterized for each raster and
 * passed along when it is saved. If the resample tool path is not an existing file, an error is
 * logged and nothing is exported.
 */
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Interfaces.Events;
using Emgu.CV;
using Emgu.CV.Structure;
using OSGeo.GDAL;

using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using EvviRex.Object.Writer;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Class that resamples elevation data to other raster data so that the
    /// data is shown in flat scenery.
    /// </summary>
    public class ExportResampleElevationBgl : ExportResampleStep
    {
        /// <summary>
        /// Writer for the current cell's resample.inf. Process opens it for each cell that has
        /// rasters, and the WriteInf helpers assume it is open.
        /// </summary>
        private StreamWriter _infWriter;
        
        /// <summary>
        /// Create a new ExportResampleElevationBgl.
        /// </summary>
        public ExportResampleElevationBgl()
            : base("ExportResampleElevationBGL",
                   "Export raster features to resample elevation BGL file.",
                   new int[] { 4 })
        {
            // Process reads the arguments by position, so this order (raster filter, mask filter,
            // folder, basename) must match indices 0 to 3 there.
            AddArgumentDefinition(StepArgumentType.Filter,
                                  "rasterFilter",
                                  "The filter to select the raster features to use.");
            AddArgumentDefinition(StepArgumentType.FilterOrNone,
                                  "maskFilter",
                                  "The filter to select the features to use as mask, or NONE when no mask is needed.");
            AddArgumentDefinition(StepArgumentType.Folder,
                                  "folder",
                                  "Folder to save the BGL files to.");
            AddArgumentDefinition(StepArgumentType.BaseFilename,
                                  "basename",
                                  "Basename of the output BGL files.");
        }
        
        
        /// @copydoc ProcStep::Clean()
        public override void Clean()
        {
            // Only drops the reference, because Process already closes the writer after each
            // cell's footer.
            _infWriter = null;
        }

        
        /// @copydoc ProcStep::Process()
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // Limiting the filter to RASTER features is what makes the RasterFeature cast in the
            // loop below hold.
            string rasterFilter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "RASTER");
            string maskFilter = arguments[1];
            // The exact string "NONE" is checked before any limiting, so only a literal NONE
            // disables masking.
            if(maskFilter != "NONE")
            {
                maskFilter = FilterEvaluator.LimitFilterToFeatureType(maskFilter, "POLYGON");
            }
            string outFolder = StripQuotes(arguments[2]);
            string basename = StripQuotes(arguments[3]);
            
            // Checked once before any cell is touched, so a missing tool stops the step before any
            // temp folders or files are created.
            if(!System.IO.File.Exists(ObjectWriterSettingsWrapper.resamplePath)) {
                RaiseEventLogMessage("Resample path not specified, please set it in the options",
                                     EventLogLevel.Error);
                return;
            }

            RaiseEventLogMessage("Creating resample elevation BGL" +
                                 " for raster features with filter " + rasterFilter,
                                 EventLogLevel.Information);
            RaiseProgressMessage(0, "Exporting resample elevation bgl");

            FilterEvaluator rasterEval = new FilterEvaluator(rasterFilter, FilterEvaluator.FilterObjectType.Feature);
            FilterEvaluator maskEval = null;
            if(maskFilter != "NONE")
            {
                maskEval = new FilterEvaluator(maskFilter, FilterEvaluator.FilterObjectType.Feature);
            }

            //Process all cells
            foreach(GridCell cell in cells)
            {
                // First get the rasters and masks
                List<BaseFeature> rasters = cell.FilteredFeatures(rasterEval);
                // Starts empty so masks is always defined, even when no mask filter is given.
                List<BaseFeature> masks = new List<BaseFeature>();
                if(maskFilter != "NONE")
                {
                    masks = cell.FilteredFeatures(maskEval);
                }
                // IndexOf returns the first match, so the same cell listed twice would get the
                // same temp folder id.
                int cellId = cells.IndexOf(cell);

                // Cells without rasters produce no inf file and no BGL.
                if(rasters.Count > 0)
                {
                    //Create a temporary storage folder for the files
                    string tmpFolder = CreateTempFolder(cellId);
                    _infWriter = new StreamWriter(Path.Combine(tmpFolder, "resample.inf"));

                    int index = 0;
                    int count = rasters.Count;

                    // Writes the MultiSource header only when there is more than one raster.
                    WriteInfHeader(count);
                    foreach(BaseFeature bf in rasters)
                    {
                        // Fraction done within this cell. For example, 3 rasters report 0, 0.33
                        // and 0.67.
                        RaiseProgressMessage((double)index / count, "Saving images for resample");
                        RasterFeature raster = (RasterFeature)bf;

                        // The 0-based index here must match the SourceFile name written by
                        // WriteInfSource.
                        string tmpFile = Path.Combine(tmpFolder, $"elev_{index}.tif");
                        
                        if(maskFilter != "NONE")
                        {
                            // The mask is built at the raster's pixel size over its bounding box,
                            // so it lines up pixel for pixel with the image being saved.
                            Image<Gray, byte> mask = FeatureMasker.GetMaskImage(
                                                     masks,
                                                     raster.Width,
                                                     raster.Height,
                                                     raster.GetBoundingBox(),
                                                     255,
                                                     0);

                            raster.SaveImage(tmpFile, "GTiff", 1, mask);
                        }
                        else
                        {
                            raster.SaveImage(tmpFile, "GTiff", 4);
                        }
                        WriteInfSource(index, count, GetRasterDataType(raster));

                        index++;
                    }
                    WriteInfFooter(outFolder, basename);

                    // Closing flushes the inf to disk before the folder is handed to CompileBgl.
                    _infWriter.Close();

                    // Finally compile the BGL file
                    CompileBgl(tmpFolder);
                    RemoveTempFolder(cellId);
                }
            }
            RaiseEventLogMessage("Finished exporting resample elevation BGL",
                                 EventLogLevel.Information);
        }

        /// <summary>
        /// Maps the GDAL band type to the inf SampleType name. Any other type, such as a complex
        /// type, throws and aborts the whole Process call.
        /// </summary>
        private static string GetRasterDataType(RasterFeature raster)
        {
            DataType dataType = raster.GetDataType();
            string ret;
            switch(dataType)
            {
                case DataType.GDT_Byte:     ret = "UINT8"; break;
                case DataType.GDT_Int8:     ret = "SINT8"; break;
                case DataType.GDT_UInt16:   ret = "UINT16"; break;
                case DataType.GDT_Int16:    ret = "SINT16"; break;
                case DataType.GDT_UInt32:   ret = "UINT32"; break;
                case DataType.GDT_Int32:    ret = "SINT32"; break;
                case DataType.GDT_UInt64:   ret = "UINT64"; break;
                case DataType.GDT_Int64:    ret = "SINT64"; break;
                case DataType.GDT_Float32:  ret = "FLOAT32"; break;
                case DataType.GDT_Float64:  ret = "FLOAT64"; break;
                default:
                    throw new System.NotSupportedException($"Data type {dataType} is not supported");
            }

            return ret;
        }

        private void WriteInfHeader(int numFeat)
        {
            // With one raster no header is written, and WriteInfSource emits a plain [Source].
            // With 3 rasters the output is [Source], MultiSource, NumberOfSources = 3, then
            // [Source1] to [Source3].
            if(numFeat > 1)
            {
                _infWriter.WriteLine("[Source]");
                _infWriter.WriteLine("Type = MultiSource");
                _infWriter.WriteLine("NumberOfSources = " + numFeat.ToString());
            }
        }

        private void WriteInfSource(int index, int count, string dataType)
        {
            if(count == 1)
            {
                _infWriter.WriteLine("[Source]");
            }
            else
            {
                // Section numbers are 1-based while file indices are 0-based, so index 0 gives
                // [Source1] with elev_0.tif.
                _infWriter.WriteLine("[Source{0}]", index + 1);
            }
            _infWriter.WriteLine("Type                = GeoTIFF");
            _infWriter.WriteLine("Layer               = Elevation");
            _infWriter.WriteLine("SourceDir           = \".\"");
            _infWriter.WriteLine("SourceFile          = \"elev_{0}.tif\"", index);
            _infWriter.WriteLine("SampleType          = {0}", dataType);
            _infWriter.WriteLine("NoDataValue         = -9999");
        }

        private void WriteInfFooter(string outFolder, string basename)
        {
            // A path without a colon counts as relative and is made absolute against the current
            // directory. For example, "out" becomes the current directory joined with "out".
            if (!outFolder.Contains(":"))
                outFolder = Path.Combine(Directory.GetCurrentDirectory(), outFolder);

            _infWriter.WriteLine("[Destination]");
            _infWriter.WriteLine("FractionBits        = 4");
            _infWriter.WriteLine("DestDir             = \"{0}\"", outFolder);
            _infWriter.WriteLine("DestBaseFileName    = \"{0}\"", basename);
            _infWriter.WriteLine("DestFileType        = BGL");
            _infWriter.WriteLine("LOD                 = Auto");
        }
    }
}
