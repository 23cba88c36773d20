/*
 * Turns raster features into a photoreal BGL by writing per-layer GeoTIFF files and a resample.inf
 * into a temporary build folder, then compiling them. Process parses the arguments, loads the
 * texture filter chain and counts the rasters up front so that InitInf can write the INF header
 * with the total number of sources. It then runs each raster through GenerateImages, which
 * produces one file per active layer and appends a matching INF source section. The INF fields
 * _infWriter, _infSourceCount and _isSingleSource are shared state, so InitInf must run before any
 * image is generated and the footer must be written and closed before CompileBgl. Source numbers
 * in the INF follow the ResampleLayer declaration order, which GetOffset and CountActiveLayers
 * also follow to compute cross references between sources.
 */
using EvviRex.Geometry;
using BoundingBox = EvviRex.Geometry.BoundingBox;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Object.Reader;
using EvviRex.Object.Writer;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.DataModel.TextureFilter;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// A process step to export RASTER features using the texture filter system to a BGL file.
    /// Will generate multiple images for resample.exe to compile.
    /// </summary>
    public class ExportResamplePhotorealBgl : ExportResampleStep
    {
        /// <summary>
        /// True only when all three noData channels differ from -1; _nullValue is meaningful only
        /// then.
        /// </summary>
        private bool _hasNullValue;
        private Color _nullValue;
        private int _minimumLod;
        private int _maximumLod;
        private int _compression;
        /// <summary>
        /// Zero-based channel index of an inline blend mask in the generated texture, or -1 when
        /// the blend mask is not inline.
        /// </summary>
        private int _blendMask;
        /// <summary>
        /// Zero-based channel index of an inline water mask, or -1 when the water mask is not
        /// inline.
        /// </summary>
        private int _waterMask;
        private DayNightValues _imageVariation;
        /// <summary>
        /// Entry 0 belongs to the main imagery output and entry n to the nth OutputSeason step, as
        /// read by GetSeasonVariation.
        /// </summary>
        private List<string> _seasonDefinitions;
        /// <summary>
        /// Open from InitInf until CloseInf, which runs either after the footer or in the error
        /// path of Process.
        /// </summary>
        private StreamWriter? _infWriter;
        private string _buildFolder = string.Empty;
        /// <summary>
        /// Counts the rasters processed so far; it is the numeric suffix in each generated
        /// filename, so all layers of one raster share it.
        /// </summary>
        private int _imageCount;
        /// <summary>
        /// One-based number of the next INF source section; it is incremented after each section is
        /// written.
        /// </summary>
        private int _infSourceCount;
        /// <summary>
        /// When true, the INF holds one plain [Source] section instead of a MultiSource list of
        /// numbered sections.
        /// </summary>
        private bool _isSingleSource;
        private TextureFilterChain? _textureFilter;
        /// <summary>
        /// Empty means no mask polygons are used; several INF decisions test its length.
        /// </summary>
        private string _maskFilter = string.Empty;

        /// <summary>
        /// Declaration order matters: GenerateImages writes sources in this order, and GetOffset
        /// and CountActiveLayers count positions in the same order. Blend and Imagery also come
        /// before Water, so the tile mask is already captured when the water layer needs it.
        /// </summary>
        private enum ResampleLayer
        {
            Imagery,
            Season,
            Night,
            Blend,
            Water,
        }

        /// <summary>
        /// The order of the argument definitions fixes the indices Process reads, from config at
        /// index 0 to options at index 11.
        /// </summary>
        public ExportResamplePhotorealBgl()
           : base("ExportResamplePhotorealBGL", "Export raster features to resample photoreal BGL file.", new int[] { 11, 12 })
        {
            AddArgumentDefinition(StepArgumentType.Filename, "config", "Filename of the texture filter configuration to use.");
            AddArgumentDefinition(StepArgumentType.FilterOrEmptyRaster, "filter", "The filter to select the raster features to use. Or if you use EMPTY## where ## is the number of a terrain LOD an empty raster file with the resolution of the specified LOD tile is used as input.");
            AddArgumentDefinition(StepArgumentType.FilterOrNone, "maskFilter", "The filter to select the mask features to use.");
            AddArgumentDefinition(StepArgumentType.Number, "compression", "The compression value to use in the BGL file.");
            AddArgumentDefinition(StepArgumentType.Number3, "noData", "The no data value to use in the resample INF file, or use -1 if a no data value is not needed for that channel.");
            AddArgumentDefinition(StepArgumentType.Number2, "lod", "The minimum and maximum LOD value to use. Use a value of -1 to determine the LOD automatically.");
            AddArgumentDefinition(StepArgumentType.Number2, "blendChannel;waterChannel", "The channels that contain the blend mask and water mask, when they are inline in the generated texture. Use -1 when the mask is not inline.");
            AddArgumentDefinition(StepArgumentType.DayNight, "Day", "Whether the generated image represents Day or Night variation.");
            AddArgumentDefinition(StepArgumentType.SeasonDefinitionList, "seasonDef", "The definition of the season to use for each output image in the texture filter. E.g. 0:5-8;1:12,1 to define the first image from May to August and the second for December and January. Or use * to indicate that the imagery is shown in all seasons.");
            AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to save the BGL files to.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Basename of the output BGL files.");
            AddArgumentDefinition(StepArgumentType.String, "options", "Optional, options. INVERSEMASK in case the mask polygon defines the area that should be masked, instead of the area that should not be masked. KEEPSRC to keep the source files in the output folder. USERVAR=var to set a user variable for the resample configuration. BUFFER=val to set the buffer size in degrees that should be used for empty rasters. DISPOSEIMAGES will force a dispose of the raster data after using it, only use this option if the raster feature is not used again by another step.");
        }

        /// <summary>
        /// Arguments are read by position, following the order of the definitions in the
        /// constructor. Any setup failure logs an error and returns without throwing.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string textureFilterFilename = arguments[0];
            string rasterFilter = arguments[1];

            // An EMPTY## value is not a feature filter, so it skips the RASTER restriction and
            // later selects the empty raster path.
            if (!rasterFilter.StartsWith("EMPTY"))
            {
                rasterFilter = FilterEvaluator.LimitFilterToFeatureType(rasterFilter, "RASTER");
            }

            _maskFilter = string.Empty;
            if (arguments[2] != "NONE")
            {
                _maskFilter = FilterEvaluator.LimitFilterToFeatureType(arguments[2], "POLYGON");
            }

            _compression = Convert.ToInt32(arguments[3]);

            // Expects three semicolon-separated values such as "0;0;0", and a single -1 disables
            // the null value for all channels.
            string[] noDataValues = arguments[4].Split(';');
            int r = Convert.ToInt32(noDataValues[0]);
            int g = Convert.ToInt32(noDataValues[1]);
            int b = Convert.ToInt32(noDataValues[2]);

            _hasNullValue = false;
            if (r != -1 && g != -1 && b != -1)
            {
                _hasNullValue = true;
                // This converts bytes to 0..1 for Color. The INF writes them back as byte values.
                _nullValue = new Color(r / 255.0, g / 255.0, b / 255.0);
            }

            // Expects "min;max", for example "-1;15" for an automatic minimum; WriteInfFooter maps
            // each -1 to Auto.
            string[] lod = arguments[5].Split(';');
            _minimumLod = Convert.ToInt32(lod[0]);
            _maximumLod = Convert.ToInt32(lod[1]);

            string[] channelValues = arguments[6].Split(';');
            _blendMask = Convert.ToInt32(channelValues[0]);
            _waterMask = Convert.ToInt32(channelValues[1]);

            _imageVariation = StepArgument.GetEnumerationValue<DayNightValues>(arguments[7]);

            // The seasonDef argument is split on ';', so "0:5-8;1:12,1" yields two entries,
            // indexed by output number.
            _seasonDefinitions = new List<string>();
            foreach (string SeasonDefinition in arguments[8].Split(';'))
            {
                _seasonDefinitions.Add(SeasonDefinition);
            }

            string outputFolder = ProcStep.StripQuotes(arguments[9]);
            string outputBaseName = ProcStep.StripQuotes(arguments[10]);

            string userVar = string.Empty;
            bool keepSourceFiles = false;
            bool inverseMask = false;
            double buffer = 0.0;
            bool disposeImages = false;

            // The options argument is optional. Exact names and prefixes are matched, and unknown
            // options are ignored.
            if (arguments.Length > 11)
            {
                foreach (string option in arguments[11].Split(';'))
                {
                    if (option == "KEEPSRC")
                    {
                        keepSourceFiles = true;
                    }
                    else if (option == "INVERSEMASK")
                    {
                        inverseMask = true;
                    }
                    else if (option.StartsWith("USERVAR"))
                    {
                        // Takes the text after the first '=', so "USERVAR=abc" gives "abc".
                        userVar = option.Split('=')[1];
                    }
                    else if (option.StartsWith("BUFFER"))
                    {
                        // If the value does not parse, TryParse leaves buffer at 0.0, so no buffer
                        // is added.
                        double.TryParse(option.Split('=')[1], out buffer);
                    }
                    else if (option == "DISPOSEIMAGES")
                    {
                        disposeImages = true;
                    }
                }
            }

            // The resample executable must exist before any work is done, because CompileBgl
            // relies on it at the end.
            if (!File.Exists(ObjectWriterSettingsWrapper.resamplePath))
            {
                RaiseEventLogMessage("Resample path not specified, please set it in the options", Interfaces.Events.EventLogLevel.Error);
                return;
            }

            RaiseEventLogMessage("Creating resample photoreal BGL for raster features with filter " + rasterFilter, Interfaces.Events.EventLogLevel.Information);
            RaiseProgressMessage(0.0, "Exporting photoreal resample BGL");

            // Folder id 0 must match the ids used by CopySourceFiles and RemoveTempFolder below.
            _buildFolder = CreateTempFolder(0);
            string rasterOutputFolder = outputFolder;

            // The "textureFilter" name given here is the same one removed from TempFolder in the
            // finally block.
            _textureFilter = TextureFilterChain.Load(textureFilterFilename, false, "textureFilter", userVar);
            if (_textureFilter == null)
            {
                RaiseEventLogMessage("Failed to load texture filter configuration file " + textureFilterFilename, Interfaces.Events.EventLogLevel.Error);
                return;
            }

            if (!_textureFilter.Validate())
            {
                RaiseEventLogMessage("The texture filter could not be validated " + textureFilterFilename, Interfaces.Events.EventLogLevel.Error);
                return;
            }

            // Each OutputSeason step needs its own definition, plus one for the main imagery. For
            // example, two season outputs require three entries.
            int requiredNumberSeasonDef = GetNumberSeasonOutputs() + 1; // Plus one for the main output
            if (requiredNumberSeasonDef > _seasonDefinitions.Count)
            {
                RaiseEventLogMessage($"Not enough seasons are defined in the season definition argument, {requiredNumberSeasonDef} seasons expected", Interfaces.Events.EventLogLevel.Error);
                return;
            }

            FilterEvaluator? evaluator = null;
            if (!rasterFilter.StartsWith("EMPTY"))
            {
                evaluator = new FilterEvaluator(rasterFilter, FilterEvaluator.FilterObjectType.Feature);
            }

            // This first pass only counts rasters, for the INF source total and for progress. An
            // EMPTY filter counts one per cell, matching the single feature CreateEmptyRaster
            // returns.
            int rasterCount = 0;
            int totalRasterCount = 0;
            foreach (GridCell cell in cells)
            {
                if (rasterFilter.StartsWith("EMPTY"))
                {
                    totalRasterCount++;
                }
                else
                {
                    totalRasterCount += cell.FilteredFeatures(evaluator).Count;
                }
            }

            InitInf(totalRasterCount);

            // On any exception the INF writer is closed before rethrowing. The finally block
            // always removes the temporary folders, whether the export succeeds or fails.
            try
            {
                foreach (GridCell cell in cells)
                {
                    List<BaseFeature>? features = null;
                    bool isEmpty = false;

                    if (rasterFilter.StartsWith("EMPTY"))
                    {
                        features = CreateEmptyRaster(rasterFilter, cell.Extends, buffer);
                        isEmpty = true;
                    }
                    else
                    {
                        features = cell.FilteredFeatures(evaluator);
                    }

                    if (features.Count > 0)
                    {
                        foreach (BaseFeature feature in features)
                        {
                            // The fraction runs from 0 toward 1 over all rasters; for example,
                            // raster 3 of 10 reports 0.3.
                            RaiseProgressMessage(Convert.ToDouble(rasterCount) / Convert.ToDouble(totalRasterCount), "Saving images for resample");

                            RasterFeature raster = (RasterFeature)feature;
                            GenerateImages(raster, cell, _maskFilter, inverseMask, isEmpty);
                            // Empty rasters are created only for this step, so their data is
                            // always released; other rasters are released only on DISPOSEIMAGES.
                            if (isEmpty || disposeImages)
                            {
                                raster.DisposeGdalObject();
                            }
                            rasterCount++;
                        }
                    }
                }

                // The footer must be written and the file flushed and closed before compilation
                // reads resample.inf from the build folder.
                WriteInfFooterAndClose(outputFolder, outputBaseName);
                CompileBgl(_buildFolder);

                if (keepSourceFiles)
                {
                    CopySourceFiles(0, rasterOutputFolder);
                }
            }
            catch
            {
                CloseInf();
                throw;
            }
            finally
            {
                TempFolder.Remove("textureFilter");
                RemoveTempFolder(0);
            }

            RaiseEventLogMessage("Finished exporting resample photoreal BGL", Interfaces.Events.EventLogLevel.Information);
        }

        /// <summary>
        /// Builds one raster covering the cell extent plus the buffer, at the pixel density of the
        /// given LOD. Tiles are 120/2^level by 90/2^level degrees and 256 pixels each way. For
        /// example, at level 10 a tile is 0.1171875 degrees wide, so a 0.5 degree wide extent gives
        /// round(0.5 / 0.1171875 * 256) = 1092 pixels.
        /// </summary>
        private static List<BaseFeature> CreateEmptyRaster(string emptyRaster, BoundingBox extends, double buffer)
        {
            List<BaseFeature> features = new();
            // Characters after the five-letter EMPTY prefix hold the LOD, so "EMPTY12" gives 12.
            int level = Convert.ToInt32(emptyRaster.Substring(5));
            double width = 120.0 / Math.Pow(2.0, level);
            double height = 90.0 / Math.Pow(2.0, level);

            // Add the buffer
            BoundingBox ext = extends.Buffer(buffer, buffer, 0);

            // Convert.ToInt32 rounds the double to the nearest integer instead of truncating it.
            int size_x = Convert.ToInt32((ext.Size.X / width) * 256);
            int size_y = Convert.ToInt32((ext.Size.Y / height) * 256);

            Image<Rgba, byte> tileImage = new Image<Rgba, byte>(size_x, size_y);
            RasterFeature feature = new RasterFeature();
            // The RGBA image is split into its channels, and the feature takes the buffered extent
            // as its bounds.
            feature.SetImage(tileImage.Split(), ext);
            features.Add(feature);

            return features;
        }

        /// <summary>
        /// Resets the counters and opens a new resample.inf in the build folder; the header needs
        /// the total raster count to size the source list.
        /// </summary>
        private void InitInf(int numImages)
        {
            _imageCount = 0;
            _infSourceCount = 0;

            string infFilename = Path.Combine(_buildFolder, "resample.inf");
            _infWriter = new StreamWriter(infFilename);
            WriteInfHeader(numImages);
        }

        /// <summary>
        /// Gives the filename prefix for each layer; season files carry the zero-based season
        /// iteration, for example seas1_4.tif.
        /// </summary>
        private static string GetLayerName(ResampleLayer layer, int count)
        {

            switch (layer)
            {
                case ResampleLayer.Imagery:
                    return "img";
                case ResampleLayer.Season:
                    return $"seas{count}";
                case ResampleLayer.Water:
                    return "wmask";
                case ResampleLayer.Blend:
                    return "bmask";
                case ResampleLayer.Night:
                    return "night";
            }

            throw new InvalidDataException("Unsupported layer type " + layer.ToString());
        }

        /// <summary>
        /// The number of OutputSeason detection steps sets both how many season files are generated
        /// per raster and how many season definitions are required.
        /// </summary>
        private int GetNumberSeasonOutputs()
        {
            return _textureFilter!.GetDetectionSteps().OfType<OutputSeason>().Count();
        }

        /// <summary>
        /// Runs one raster through the texture filter and writes a GeoTIFF plus an INF source for
        /// each layer output that yields a non-empty image. The polygon mask, when present, is
        /// applied to blend data or appended as an extra channel. Water output is cleared outside
        /// the blend area.
        /// </summary>
        private void GenerateImages(RasterFeature raster, GridCell cell, string maskFilter, bool inverseMask, bool isEmpty)
        {
            // When no raster data can be read, a 256 by 256 RGBA image filled with 1,1,1 and alpha
            // 0 is used, so the image still produces outputs.
            IInputArray? rasterImage = raster.GetRasterData();
            if (rasterImage == null)
            {
                RaiseEventLogMessage("Failed to read raster data, skipping", Interfaces.Events.EventLogLevel.Warning);
                rasterImage = new Image<Rgba, byte>(256, 256, new Rgba(1.0, 1.0, 1.0, 0.0));
            }

            Mat rasterMat;
            // Only 8-bit RGBA and RGB images are accepted; any other pixel type throws.
            if (rasterImage is Image<Rgba, byte> rasterRgba)
            {
                rasterMat = rasterRgba.Mat;
            }
            else if (rasterImage is Image<Rgb, byte> rasterRgb)
            {
                rasterMat = rasterRgb.Mat;
            }
            else
            {
                throw new InvalidDataException($"image type {rasterImage.GetType()} not expected");
            }

            BoundingBox extents = raster.GetBoundingBox();
            Image<Gray, byte>? tileMask = null;
            Image<Gray, byte>? maskImgage = null;
            // Mask polygons in the cell are rasterised at the raster's pixel size over its bounds.
            // INVERSEMASK flips each value with 255 minus value.
            if (maskFilter != string.Empty)
            {
                FilterEvaluator maskEvaluator = new FilterEvaluator(maskFilter, FilterEvaluator.FilterObjectType.Feature);
                maskImgage = FeatureMasker.GetMaskImage(cell.FilteredFeatures(maskEvaluator), raster.Width, raster.Height, extents, 255, 0);

                if (inverseMask)
                {
                    maskImgage = 255.0 - maskImgage;
                }
            }

            // The input is set once per raster, and every layer output below reads from it.
            _textureFilter!.InputImage.SetInputImage(rasterMat);

            foreach (ResampleLayer layer in Enum.GetValues<ResampleLayer>())
            {
                int iterationCount = 1;
                if (layer == ResampleLayer.Season)
                {
                    iterationCount = GetNumberSeasonOutputs();
                }

                // Season layers loop once per OutputSeason step; every other layer runs once, with
                // iteration 0.
                for (int iteration = 0; iteration < iterationCount; iteration++)
                {
                    // One file per layer per raster, for example img_0.tif, bmask_0.tif and
                    // seas0_0.tif for the first raster.
                    string filename = $"{_buildFolder}\\{GetLayerName(layer, iteration)}_{_imageCount}.tif";

                    if (_textureFilter!.ContainsStepType(GetOutputType(layer)))
                    {
                        // Steps of a type are addressed with a one-based index, hence iteration +
                        // 1.
                        Mat layerMat = _textureFilter.GetStepOfType(GetOutputType(layer), iteration + 1).GetImage(0, cell, extents, null, null);
                        Image<Gray, byte>[] layerImage = new Image<Gray, byte>[layerMat.NumberOfChannels];
                        Mat[] channels = layerMat.Split();
                        for (int i = 0; i < channels.Length; i++)
                        {
                            layerImage[i] = channels[i].ToImage<Gray, byte>(false);
                        }

                        // An output with zero width or height produces neither a file nor an INF
                        // source.
                        if (layerImage[0].Width > 0 && layerImage[0].Height > 0)
                        {
                            // A dedicated blend layer is masked on its first channel, so pixels
                            // outside the mask become 0.
                            if ((maskImgage != null) && (layer == ResampleLayer.Blend))
                            {
                                layerImage = ApplyMask(layerImage, maskImgage, 0);
                            }
                            else if (maskImgage != null && (_blendMask != -1) && (layerImage.Length > _blendMask))
                            {
                                var oldChannel = layerImage[_blendMask];
                                Image<Gray, byte>[] temp = new Image<Gray, byte>[] { oldChannel };
                                temp = ApplyMask(temp, maskImgage, 0);
                                layerImage[_blendMask] = temp[0];
                            }
                            else if (maskImgage != null)
                            {
                                if ((_blendMask != -1) || (_waterMask != -1))
                                {
                                    Array.Resize(ref layerImage, layerImage.Length + 1);
                                    if (maskImgage.Size != layerImage[0].Size)
                                    {
                                        layerImage[^1] = maskImgage.Resize(layerImage[0].Size.Width, layerImage[0].Size.Height, Inter.Nearest);
                                    }
                                    else
                                    {
                                        layerImage[^1] = maskImgage;
                                    }
                                }
                            }

                            // Keeps the blend data of this raster so the later water layer can
                            // restrict itself to the blended area.
                            if (layer == ResampleLayer.Blend)
                            {
                                tileMask = layerImage[0];
                            }
                            else if ((layer == ResampleLayer.Imagery) && (_blendMask != -1) && (layerImage.Length > _blendMask))
                            {
                                tileMask = layerImage[_blendMask];
                            }

                            if (layer == ResampleLayer.Water)
                            {
                                if (_textureFilter.ContainsStepType(GetOutputType(ResampleLayer.Blend)))
                                {
                                    // Pixels above 0 in the tile mask become 255. Water pixels
                                    // outside that area are filled with 255, the water source's
                                    // INF null value.
                                    Image<Gray, byte> inverseTileMask = tileMask!.ThresholdBinary(new Gray(0), new Gray(255));
                                    layerImage = ApplyMask(layerImage, inverseTileMask, 255);
                                }
                                else if (maskImgage != null)
                                {
                                    layerImage = ApplyMask(layerImage, maskImgage, 255);
                                }
                            }

                            GdalRaster tempRaster = new GdalRaster(layerImage);
                            tempRaster.SetUllr(extents);
                            // For empty rasters the cell bounds are passed instead of the buffered
                            // raster bounds.
                            tempRaster.SaveImage(filename, "GTiff", isEmpty ? cell.Extends : extents, layerImage.Length);
                            // The source is written only after its file is saved, so INF source
                            // numbers follow the order in which files are written.
                            WriteInfSource(layer, filename, iteration + 1);
                        }
                    }
                    else if (layer == ResampleLayer.Blend && (maskImgage != null) && (_waterMask == -1) && (_blendMask == -1))
                    {
                        GdalRaster binaryRaster = new GdalRaster(new Image<Gray, byte>[] { maskImgage });
                        binaryRaster.SetUllr(extents);
                        binaryRaster.SaveImage(filename, "GTiff", isEmpty ? cell.Extends : extents, 1);
                        WriteInfSource(layer, filename, iteration + 1);
                    }
                }
            }

            // Incremented once per raster, after all its layers, so the next raster gets new
            // filenames.
            _imageCount++;
        }

        /// <summary>
        /// Returns a fresh step instance that serves only as the type key for the chain's step
        /// lookups.
        /// </summary>
        private static Step GetOutputType(ResampleLayer layer)
        {
            if (layer == ResampleLayer.Imagery)
            {
                return new OutputImage();
            }
            else if (layer == ResampleLayer.Blend)
            {
                return new OutputBlendmask();
            }
            else if (layer == ResampleLayer.Water)
            {
                return new OutputWatermask();
            }
            else if (layer == ResampleLayer.Night)
            {
                return new OutputNight();
            }
            else if (layer == ResampleLayer.Season)
            {
                return new OutputSeason();
            }

            throw new NotSupportedException("Layer type not supported");
        }

        /// <summary>
        /// Returns new images and leaves the inputs unchanged. Each channel starts filled with
        /// intensity, and the source pixels are copied only where the mask is non-zero. For
        /// example, with intensity 0 a pixel outside the mask becomes 0, while a pixel inside keeps
        /// its value.
        /// </summary>
        private static Image<Gray, byte>[] ApplyMask(Image<Gray, byte>[] raster, Image<Gray, byte> mask, int intensity)
        {
            Image<Gray, byte> resizedMask;
            // The mask is matched to the first channel's size with nearest neighbour, so mask
            // values stay 0 or 255 instead of being blended.
            if ((raster[0].Size.Width != mask.Size.Width) || (raster[0].Size.Height != mask.Size.Height))
            {
                resizedMask = mask.Resize(raster[0].Size.Width, raster[0].Size.Height, Inter.Nearest);
            }
            else
            {
                resizedMask = mask.Copy(null);
            }

            Image<Gray, byte>[] result = new Image<Gray, byte>[raster.Length];
            for (int i = 0; i < raster.Length; i++)
            {
                result[i] = new Image<Gray, byte>(raster[i].Size.Width, raster[i].Size.Height, new Gray(intensity));
                raster[i].Copy(result[i], resizedMask);
            }

            return result;
        }

        private void WriteInfFooterAndClose(string outputFolder, string outputBaseName)
        {
            WriteInfFooter(outputFolder, outputBaseName);
            CloseInf();
        }

        private void CloseInf()
        {
            _infWriter!.Close();
        }

        /// <summary>
        /// Counts the INF sources one raster contributes: the number of steps for each layer with
        /// an output step, plus one blend source made from mask polygons when no masks are inline.
        /// </summary>
        private int CountActiveLayers()
        {
            int output = 0;

            foreach (ResampleLayer layer in Enum.GetValues<ResampleLayer>())
            {
                if (_textureFilter!.ContainsStepType(GetOutputType(layer)))
                {
                    output += _textureFilter.StepTypeCount(GetOutputType(layer));
                }
                else if ((layer == ResampleLayer.Blend) && (_maskFilter.Length > 0) && (_blendMask == -1) && (_waterMask == -1))
                {
                    output++;
                }
            }
            return output;
        }

        /// <summary>
        /// A single raster with a single active layer uses one unnumbered [Source]. Otherwise the
        /// MultiSource total is rasters times layers; for example, 3 rasters with imagery and blend
        /// layers give 6.
        /// </summary>
        private void WriteInfHeader(int numImages)
        {
            _isSingleSource = true;
            _infSourceCount = 1;
            if ((numImages > 1) || (CountActiveLayers() > 1))
            {
                _isSingleSource = false;
                _infWriter!.WriteLine("[Source]");
                _infWriter.WriteLine("Type = MultiSource");
                _infWriter.WriteLine("NumberOfSources = " + (numImages * CountActiveLayers()).ToString());
            }
        }

        /// <summary>
        /// Writes one source section. For example, the third source of a multi-source INF starts
        /// with [Source3] and names its file relative to the build folder.
        /// </summary>
        private void WriteInfSource(ResampleLayer layer, string filename, int seasonCount)
        {
            if (_isSingleSource)
            {
                _infWriter!.WriteLine("[Source]");
            }
            else
            {
                _infWriter!.WriteLine("[Source" + _infSourceCount.ToString() + "]");
            }
            _infWriter!.WriteLine("Type                = GeoTIFF");
            _infWriter!.WriteLine("SourceDir           = \".\"");
            _infWriter!.WriteLine("SourceFile          = \"" + Path.GetFileName(filename) + "\"");

            switch (layer)
            {
                case ResampleLayer.Imagery:
                    WriteInfSourceImagery(layer, GetSeasonVariation(0));
                    break;
                case ResampleLayer.Season:
                    // seasonCount is one-based, so the first season output uses definition entry
                    // 1, after the main imagery's entry 0.
                    WriteInfSourceImagery(layer, GetSeasonVariation(seasonCount), seasonCount);
                    break;
                case ResampleLayer.Water:
                    WriteInfSourceWaterMask();
                    break;
                case ResampleLayer.Blend:
                    WriteInfSourceBlendMask();
                    break;
                case ResampleLayer.Night:
                    WriteInfSourceNight();
                    break;
                default:
                    throw new InvalidDataException("Unexpected resample layer " + layer.ToString());
            }

            _infSourceCount++;
        }

        /// <summary>
        /// Writes an imagery source and links its mask channels as "source.channel".
        /// _infSourceCount + 1 - seasonCount gives the first source of this layer group: it is the
        /// current source for Imagery (seasonCount 1), and the first season's source for every
        /// season output.
        /// </summary>
        private void WriteInfSourceImagery(ResampleLayer layer, string season, int seasonCount = 1)
        {
            _infWriter!.WriteLine("Layer               = Imagery");
            if (_imageVariation == DayNightValues.NIGHT)
            {
                _infWriter!.WriteLine("Variation           = LightMap");
            }
            else
            {
                _infWriter!.WriteLine("Variation           = {0}", season);
            }

            // ",,,,0" leaves the first four entries empty and sets the fifth to 0.
            if ((_blendMask != -1) || ((_waterMask != -1) && _maskFilter.Length > 0))
            {
                _infWriter!.WriteLine("NullValue           = ,,,,0");
            }
            else if (_textureFilter!.ContainsStepType(GetOutputType(ResampleLayer.Blend)) || _maskFilter.Length > 0)
            {
                _infWriter!.WriteLine("NullValue           = ,,,,0");
            }
            else if (_hasNullValue)
            {
                _infWriter!.WriteLine("NullValue           = {0},{1},{2}", _nullValue.R, _nullValue.G, _nullValue.B);
            }

            if (_waterMask != -1)
            {
                // An inline water mask points into this group's own source; for example, imagery
                // at source 1 with waterChannel 3 gives "1.3".
                _infWriter!.WriteLine("Channel_LandWaterMask   = {0}.{1}", _infSourceCount + 1 - seasonCount, _waterMask);
            }
            else if (_textureFilter!.ContainsStepType(GetOutputType(ResampleLayer.Water)))
            {
                // A separate water file is reached by offset. With imagery, blend and water
                // sources at 1, 2 and 3, imagery at source 1 gives "3.0".
                _infWriter!.WriteLine("Channel_LandWaterMask   = {0}.0", _infSourceCount + 1 - seasonCount + GetOffset(layer, ResampleLayer.Water));
            }

            if (_blendMask != -1)
            {
                _infWriter!.WriteLine("Channel_BlendMask   = {0}.{1}", _infSourceCount + 1 - seasonCount, _blendMask);
                if (_waterMask == -1)
                {
                    // With only an inline blend channel, the land/water mask is taken from the
                    // channel right after it.
                    _infWriter!.WriteLine("Channel_LandWaterMask   = {0}.{1}", _infSourceCount + 1 - seasonCount, _blendMask + 1);
                }
            }
            else if (_waterMask != -1 && (_blendMask == -1) && (_maskFilter.Length > 0))
            {
                _infWriter!.WriteLine("Channel_BlendMask   = {0}.{1}", _infSourceCount + 1 - seasonCount, _waterMask != -1 ? 4 : 3);
                if (_waterMask == -1)
                {
                    _infWriter!.WriteLine("Channel_LandWaterMask   = {0}.{1}", _infSourceCount + 1 - seasonCount, 4);
                }
            }
            else if (_textureFilter!.ContainsStepType(GetOutputType(ResampleLayer.Blend)) || _maskFilter.Length > 0)
            {
                // A separate blend source, either a blend output or the saved polygon mask, is
                // reached by offset; in the same example it gives "2.0".
                _infWriter!.WriteLine("Channel_BlendMask   = {0}.0", _infSourceCount + 1 - seasonCount + GetOffset(layer, ResampleLayer.Blend));
            }
        }

        /// <summary>
        /// Returns how many sources lie between the first source of fromLayer and the first source
        /// of toLayer within one raster's group. The positions are accumulated in enum order using
        /// the same counting rules as CountActiveLayers.
        /// </summary>
        private int GetOffset(ResampleLayer fromLayer, ResampleLayer toLayer)
        {
            int fromOffset = -1;
            int toOffset = -1;
            int current = 0;

            foreach (ResampleLayer layer in Enum.GetValues<ResampleLayer>())
            {
                if (layer == fromLayer)
                {
                    fromOffset = current;
                }
                else if (layer == toLayer)
                {
                    toOffset = current;
                }

                if (_textureFilter!.ContainsStepType(GetOutputType(layer)))
                {
                    current += _textureFilter.StepTypeCount(GetOutputType(layer));
                }
                else if ((layer == ResampleLayer.Blend) && (_maskFilter.Length > 0) && (_blendMask == -1) && (_waterMask == -1))
                {
                    current++;
                }
            }

            return toOffset- fromOffset;
        }

        /// <summary>
        /// The water null value of 255 matches the fill that GenerateImages uses outside the blend
        /// area.
        /// </summary>
        private void WriteInfSourceWaterMask()
        {
            _infWriter!.WriteLine("Layer               = None");
            _infWriter!.WriteLine("SamplingMethod      = Gaussian");
            _infWriter!.WriteLine("nBands              = 1");
            _infWriter!.WriteLine("SampleType          = UINT8");
            _infWriter!.WriteLine("NullValue           = 255");
        }

        /// <summary>
        /// The blend null value of 0 matches the fill ApplyMask uses for masked-out blend pixels.
        /// </summary>
        private void WriteInfSourceBlendMask()
        {
            _infWriter!.WriteLine("Layer               = None");
            _infWriter!.WriteLine("SamplingMethod      = Gaussian");
            _infWriter!.WriteLine("nBands              = 1");
            _infWriter!.WriteLine("SampleType          = UINT8");
            _infWriter!.WriteLine("NullValue           = 0");
        }

        private void WriteInfSourceNight()
        {
            _infWriter!.WriteLine("Layer               = Imagery");
            _infWriter!.WriteLine("Variation           = LightMap");

            if (_textureFilter!.ContainsStepType(GetOutputType(ResampleLayer.Blend)) || _maskFilter.Length > 0)
            {
                // Night is a single source, so the blend link is the current source number plus
                // the offset, with no season adjustment.
                _infWriter!.WriteLine("Channel_BlendMask   = " + (_infSourceCount + GetOffset(ResampleLayer.Night, ResampleLayer.Blend)).ToString() + ".0");
                _infWriter!.WriteLine("NullValue           = ,,,,0");
            }
        }

        private void WriteInfFooter(string sceneryFolder, string baseName)
        {
            // A folder without a ':' drive separator is treated as relative and resolved against
            // the current directory.
            if (!sceneryFolder.Contains(":"))
            {
                sceneryFolder = Path.Combine(Directory.GetCurrentDirectory(), sceneryFolder);
            }

            _infWriter!.WriteLine("[Destination]");
            _infWriter!.WriteLine("DestDir             = \"" + sceneryFolder + "\"");
            _infWriter!.WriteLine("DestBaseFileName    = \"" + baseName + "\"");
            _infWriter!.WriteLine("DestFileType        = BGL");

            // Each -1 becomes Auto; for example, min 12 and max -1 give "12,Auto".
            if ((_minimumLod == -1) && (_maximumLod == -1))
            {
                _infWriter!.WriteLine("LOD                 = Auto");
            }
            else if (_minimumLod == -1)
            {
                _infWriter!.WriteLine("LOD                 = Auto,{0}", _maximumLod);
            }
            else if (_maximumLod == -1)
            {
                _infWriter!.WriteLine("LOD                 = {0},Auto", _minimumLod);
            }
            else
            {
                _infWriter!.WriteLine("LOD                 = {0},{1}", _minimumLod, _maximumLod);
            }

            _infWriter!.WriteLine("CompressionQuality  = {0}", _compression);
        }

        /// <summary>
        /// Converts the stored season definition string into the Variation value written to the
        /// INF.
        /// </summary>
        private string GetSeasonVariation(int index)
        {
            return SeasonDefinition.GetVariation(_seasonDefinitions[index]);
        }
    }
}
