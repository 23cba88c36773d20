/*
 * Turns raster features into photoreal resample input. Each raster runs through a texture filter
 * chain, and every output layer is saved as a GeoTIFF in a temporary build folder. A resample.inf
 * describing those files is written beside them, and CompileBGL is then called on that folder.
 * Process parses the arguments into fields and counts the rasters; InitINF writes the header,
 * GenerateImages handles one raster at a time and calls WriteINFSource once per saved file, and
 * WriteINFFooterAndClose ends the file. InfWriter, InfSourceCount and ImageCount are shared state,
 * so the header must come first and the footer last. Channel references between sources are
 * computed by GetOffset from the same layer order that GenerateImages uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.ObjectReader;
using EvviRex.ObjectWriter;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.DataModel.TextureFilter;
using EvviRex.scenProc.Steps.Arguments.DayNight;
using EvviRex.Utils;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using GeoAPI.Geometries;
using Image = Emgu.CV.Image<Emgu.CV.Structure.Rgba, byte>;
using Point = System.Drawing.Point;
using EvviRex.LicenseHelper;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// All run settings and the INF writer live in instance fields set by Process, so calls to
    /// Process on the same instance must not overlap.
    /// </summary>
    public class ExportResamplePhotorealBGL : ExportResampleStep
    {
        /// <summary>
        /// HasNullValue is true only when all three noData channels differ from -1. NullValue then
        /// holds each channel divided by 255, e.g. "0;128;255" gives 0, about 0.502 and 1.0.
        /// </summary>
        private bool HasNullValue;
        private Color NullValue;
        /// <summary>
        /// A value of -1 in either bound is written as Auto in the INF LOD line by WriteINFFooter.
        /// </summary>
        private int MinimumLOD;
        private int MaximumLOD;
        private int Compression;
        /// <summary>
        /// Channel indices inside the generated image that hold the blend and water masks. A value
        /// of -1 means the mask is not inline, so a separate mask source or the mask filter has to
        /// supply it.
        /// </summary>
        private int BlendMask;
        private int WaterMask;
        private eDayNight ImageVariation;
        /// <summary>
        /// Raw season definition strings. Entry 0 gives the variation of the main imagery and entry
        /// n that of the n-th season output, see GetSeasonVariation.
        /// </summary>
        private List<string> SeasonDefinitions;
        /// <summary>
        /// Open from InitINF until CloseINF; every WriteINF method appends to it, so those methods
        /// only work between these two calls.
        /// </summary>
        private StreamWriter InfWriter;
        private string OutputFolder;
        private string BuildFolder;
        /// <summary>
        /// Number that tags each raster's TIFF files. All layers of one raster share it, and it
        /// rises by one when GenerateImages finishes that raster.
        /// </summary>
        private int ImageCount;
        /// <summary>
        /// The 1-based number of the INF source section being written. WriteINFSource increments it
        /// after each section, so while a section's layer-specific keys are written it still equals
        /// that section's own number.
        /// </summary>
        private int InfSourceCount;
        /// <summary>
        /// When true, the INF holds one source, written as a bare [Source] without a MultiSource
        /// block.
        /// </summary>
        private bool IsSingleSource;
        private TextureFilterChain TextureFilter;
        /// <summary>
        /// Polygon filter for masking, or empty when the maskFilter argument is NONE. Several
        /// methods test its Length to decide whether mask channels or a mask-only blend source
        /// exist.
        /// </summary>
        private string MaskFilter;

        /// <summary>
        /// Declaration order matters: GenerateImages, CountActiveLayers and GetOffset all walk
        /// Enum.GetValues, which yields these in this order. Sources are therefore written as
        /// image, seasons, night, blend, water, and offsets between them are computed the same way.
        /// Blend precedes Water so the blend mask is captured before the water layer uses it.
        /// </summary>
        private enum ResampleLayer
        {
            Imagery,
            Season,
            Night,
            Blend,
            Water
        };

        /// <summary>
        /// Arguments are registered in the order Process reads them by index; options is the only
        /// one Process treats as optional, reading it only when arguments.Length exceeds 11.
        /// </summary>
        public ExportResamplePhotorealBGL()
            : base("Export raster features to resample photoreal BGL file.", new int[] { 11, 12 }, ProductFeatures.Pro)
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
        /// Configuration errors end the step early with a logged error and no output. Once the try
        /// block is reached, an exception closes the INF and propagates, and the temporary build
        /// folder is removed whether the export succeeds or fails.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string textureConfig = arguments[0];
            string rasterFilterString = arguments[1];
            // An EMPTY## value is not a feature filter, so it is left unrestricted and decoded
            // later by CreateEmptyRaster.
            if (!rasterFilterString.StartsWith("EMPTY"))
            {
                rasterFilterString = FilterEvaluator.LimitFilterToFeatureType(rasterFilterString, "RASTER");
            }

            MaskFilter = "";
            if (arguments[2] != "NONE")
            {
                MaskFilter = FilterEvaluator.LimitFilterToFeatureType(arguments[2], "POLYGON");
            }

            Compression = Convert.ToInt32(arguments[3]);

            // noData arrives as "R;G;B". A -1 in any one channel disables the null value entirely,
            // e.g. "0;0;-1" leaves HasNullValue false.
            string[] nullValue = arguments[4].Split(';');
            int nullR = Convert.ToInt32(nullValue[0]);
            int nullG = Convert.ToInt32(nullValue[1]);
            int nullB = Convert.ToInt32(nullValue[2]);

            HasNullValue = false;
            if (nullR != -1 && nullG != -1 && nullB != -1)
            {
                HasNullValue = true;
                NullValue = new Color(nullR / 255.0, nullG / 255.0, nullB / 255.0);
            }

            string[] lodValues = arguments[5].Split(';');
            MinimumLOD = Convert.ToInt32(lodValues[0]);
            MaximumLOD = Convert.ToInt32(lodValues[1]);

            string[] channelValues = arguments[6].Split(';');
            BlendMask = Convert.ToInt32(channelValues[0]);
            WaterMask = Convert.ToInt32(channelValues[1]);

            ImageVariation = StepArgument.GetEnumerationValue<eDayNight>(arguments[7]);
            SeasonDefinitions = new List<string>();
            // Entries are kept verbatim: "0:5-8;1:12,1" becomes "0:5-8" and "1:12,1", while "*"
            // becomes a single entry.
            foreach (string def in arguments[8].Split(';'))
            {
                SeasonDefinitions.Add(def);
            }

            OutputFolder = StripQuotes(arguments[9]);
            string baseName = StripQuotes(arguments[10]);
            string userVar = "";
            bool keepSources = false;
            bool invMask = false;
            double imageBuffer = 0;
            bool forceDispose = false;
            // Options are split on ';', and unrecognised entries are ignored.
            if (arguments.Length > 11)
            {
                foreach (string opt in arguments[11].Split(';'))
                {
                    if (opt == "KEEPSRC")
                    {
                        keepSources = true;
                    }
                    else if (opt == "INVERSEMASK")
                    {
                        invMask = true;
                    }
                    else if (opt.StartsWith("USERVAR"))
                    {
                        // Only the text between the first and second '=' is kept.
                        userVar = opt.Split('=')[1];
                    }
                    else if (opt.StartsWith("BUFFER"))
                    {
                        // A value that does not parse leaves imageBuffer at 0, because TryParse
                        // sets its out value to 0 on failure.
                        double.TryParse(opt.Split('=')[1], out imageBuffer);
                    }
                    else if (opt == "DISPOSEIMAGES")
                    {
                        forceDispose = true;
                    }
                }
            }

            ObjectWriterSettingsWrapper owsw = new ObjectWriterSettingsWrapper();
            string resamplePath = owsw.resamplePath;

            // Without a resample executable path configured, the step stops here, before any temp
            // folder or INF file is created.
            if (!File.Exists(resamplePath))
            {
                RaiseEventLogMessage("Resample path not specified, please set it in the options", EvviRex.Interfaces.EventLogLevel.Error);
                return;
            }

            RaiseEventLogMessage("Creating resample photoreal BGL for raster features with filter " + rasterFilterString, EvviRex.Interfaces.EventLogLevel.Information);
            RaiseProgressMessage(0, "Exporting photoreal resample BGL");


            // All TIFFs and resample.inf are written into this temp folder, which the finally
            // block removes with RemoveTempFolder(0).
            BuildFolder = this.CreateTempFolder(0);

            
            string basePath = baseName;

            // A null result or a failed Validate ends the step with a logged error.
            TextureFilter = TextureFilterChain.Load(textureConfig, false, userVar);
            if (TextureFilter == null)
            {
                RaiseEventLogMessage("Failed to load texture filter configuration file " + textureConfig, EventLogLevel.Error);
                return;
            }

            if (!TextureFilter.Validate())
            {
                RaiseEventLogMessage("The texture filter could not be validated " + textureConfig, EventLogLevel.Error);
                return;
            }

            // Stays null for EMPTY input, because those rasters are created per cell instead of
            // being filtered.
            FilterEvaluator rasterFilter = null;
            if (!rasterFilterString.StartsWith("EMPTY"))
            {
                rasterFilter = new FilterEvaluator(rasterFilterString, FilterEvaluator.FilterObjectType.Line);
            }

            int i = 0;
            int numRasters = 0;

            // The total must be known before any source is written, because WriteINFHeader puts
            // NumberOfSources at the top of the INF. An EMPTY filter counts one per cell, since
            // CreateEmptyRaster always returns exactly one raster.
            foreach (GridCell cell in cells)
            {
                if (rasterFilterString.StartsWith("EMPTY"))
                {
                    ++numRasters;
                }
                else
                {
                    numRasters += cell.FilteredFeatures(rasterFilter).Count;
                }
            }

            InitINF(numRasters);

            try
            {
                foreach (GridCell cell in cells)
                {
                    List<BaseFeature> rasters;
                    bool isEmpty = false;
                    if (rasterFilterString.StartsWith("EMPTY"))
                    {
                        // Empty rasters are created fresh for each cell and disposed right after
                        // use below; the DISPOSEIMAGES option extends that disposal to filtered
                        // rasters.
                        rasters = CreateEmptyRaster(rasterFilterString, cell.Extends, imageBuffer);
                        isEmpty = true;
                    }
                    else
                    {
                        rasters = cell.FilteredFeatures(rasterFilter);
                    }
                    if (rasters.Count > 0)
                    {
                        foreach (BaseFeature feature in rasters)
                        {
                            // i counts rasters across all cells, so the fraction runs from 0
                            // towards 1, e.g. raster 5 of 20 reports 0.25.
                            RaiseProgressMessage(Convert.ToDouble(i) / Convert.ToDouble(numRasters), "Saving images for resample");
                            RasterFeature rasterFeature = feature as RasterFeature;
                            GenerateImages(rasterFeature, cell, MaskFilter, invMask, isEmpty);
                            if (isEmpty || forceDispose)
                            {
                                rasterFeature.Dispose();
                            }
                            i++;
                        }
                    }
                }

                // The footer comes after all sources because [Destination] is the last section.
                // Closing the writer flushes all buffered text to resample.inf before CompileBGL
                // runs.
                WriteINFFooterAndClose(OutputFolder, basePath);
                CompileBGL(BuildFolder);
                if (keepSources)
                {
                    CopySourceFiles(0, OutputFolder);
                }
            }
            catch (Exception)
            {
                // Closes the writer so the file handle is released before the finally block
                // removes the build folder; the bare throw keeps the original stack trace.
                CloseINF();
                throw;
            }
            finally
            {
                // Runs whether or not the export succeeded.
                TempFolder.Remove("textureFilter");
                RemoveTempFolder(0);
            }

            RaiseEventLogMessage("Finished exporting resample photoreal BGL", EvviRex.Interfaces.EventLogLevel.Information);
        }

        /// <summary>
        /// Builds one raster covering the cell extent grown by the BUFFER option, sized to the
        /// pixel density of the requested LOD.
        /// </summary>
        List<BaseFeature> CreateEmptyRaster(string emptyRaster, BoundingBox extends, double buffer)
        {
            List<BaseFeature> rasters = new List<BaseFeature>();
            int lod = Convert.ToInt32(emptyRaster.Substring(5));
            // The LOD number follows the five-character EMPTY prefix. One tile spans 120/2^lod by
            // 90/2^lod degrees in 256 pixels, so for "EMPTY12" the steps are 0.029296875 and
            // 0.02197265625. A buffered box of 0.05859375 by 0.0439453125 degrees then becomes 512
            // by 512 pixels.
            double latStep = 120.0 / Math.Pow(2, lod);
            double lonStep = 90.0 / Math.Pow(2, lod);

            BoundingBox buffered = extends.Buffer(buffer);
            // latStep divides Size.x and lonStep divides Size.y. Convert.ToInt32 rounds to the
            // nearest integer, so fractional tiles are rounded rather than truncated.
            int width = Convert.ToInt32(buffered.Size.x / latStep * 256);
            int height = Convert.ToInt32(buffered.Size.y / lonStep * 256);
            Image image = new Image(width, height);
            RasterFeature raster = new RasterFeature();
            // Split hands the RGBA image to the raster as separate channel images.
            raster.SetImage(image.Split(), buffered);

            rasters.Add(raster);
            return rasters;
        }

        /// <summary>
        /// Must run before any WriteINFSource. The StreamWriter constructor creates resample.inf in
        /// BuildFolder, overwriting any existing file, and the header is then written for numImages
        /// rasters.
        /// </summary>
        private void InitINF(int numImages)
        {
            ImageCount = 0;
            InfSourceCount = 0;
            string infFile = Path.Combine(BuildFolder, "resample.inf");
            InfWriter = new StreamWriter(infFile);
            WriteINFHeader(numImages);
        }

        /// <summary>
        /// Gives the TIFF file prefix for each layer. Only seasons carry the 0-based output index,
        /// so the second season of raster 3 is seas1_3.tif.
        /// </summary>
        string GetLayerName(ResampleLayer layer, int count)
        {
            switch (layer)
            {
                case ResampleLayer.Imagery:
                    return "img";
                case ResampleLayer.Season:
                    return string.Format("seas{0}", count);
                case ResampleLayer.Water:
                    return "wmask";
                case ResampleLayer.Blend:
                    return "bmask";
                case ResampleLayer.Night:
                    return "night";
                default:
                    throw new Exception("Unsupported layer type " + layer.ToString());
            }
        }

        /// <summary>
        /// Counts the CVOutputSeason steps in the texture filter, which is how many season files
        /// GenerateImages writes per raster.
        /// </summary>
        private int GetNumberSeasonOutputs()
        {
            int count = 0;
            foreach (CVStep step in TextureFilter.GetDetectionSteps())
            {
                if (step is CVOutputSeason)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Runs the texture filter for one raster and saves each non-empty output as a GeoTIFF in
        /// the build folder, appending a matching INF source for each. The sources for one raster
        /// are therefore consecutive and in ResampleLayer order, which the channel offsets rely on.
        /// </summary>
        private void GenerateImages(RasterFeature raster, GridCell cell, string maskFilter, bool inverseMask, bool isEmpty)
        {
            IImage ximg = raster.GetRasterData();
            // Unreadable raster data is replaced by a 256 by 256 RGBA image filled with (1,1,1,0),
            // so processing continues and that raster's files and sources are still written.
            if (ximg == null)
            {
                RaiseEventLogMessage("Failed to read raster data, skipping", EventLogLevel.Warning);
                ximg = new Image(256, 256, new Rgba(1, 1, 1, 0));
            }

            Mat imgSource;
            // Only 8-bit RGBA and RGB images are accepted; any other pixel type aborts the whole
            // export through the catch in Process.
            if (ximg is Image<Rgba, byte>)
            {
                imgSource = (ximg as Image<Rgba, byte>).Mat;
            }
            else if (ximg is Image<Rgb, byte>)
            {
                imgSource = (ximg as Image<Rgb, byte>).Mat;
            }
            else
            {
                throw new Exception(string.Format("image type {0} not expected", ximg.GetType()));
            }
            BoundingBox bbox = raster.GetBoundingBox();
            Image<Gray, byte> blendMask = null;

            Image<Gray, byte> maskImage = null;
            if (maskFilter != string.Empty)
            {
                FilterEvaluator mask = new FilterEvaluator(maskFilter, FilterEvaluator.FilterObjectType.Line);
                // The mask is rasterised from the cell's polygons that match the mask filter, at
                // the raster's pixel size over its bounding box, with 255 and 0 passed as the two
                // values.
                maskImage = FeatureMasker.GetMaskImage(cell.FilteredFeatures(mask), raster.Width, raster.Height, bbox, 255, 0);
                if (inverseMask)
                {
                    // Subtracting from 255 swaps the two values, so INVERSEMASK turns 255 into 0
                    // and 0 into 255.
                    maskImage = 255 - maskImage;
                }
            }

            // Every output step reads this input, so it has to be set before the layer loop asks
            // any step for its image.
            TextureFilter.InputImage.SetInputImage(imgSource);
            foreach (ResampleLayer layer in Enum.GetValues(typeof(ResampleLayer)))
            {
                int numOutputs = 1;
                if (layer == ResampleLayer.Season)
                {
                    // Season is the only layer with several outputs; with no season steps, the
                    // inner loop does not run for it.
                    numOutputs = GetNumberSeasonOutputs();
                }

                for (int c = 0; c < numOutputs; c++)
                {
                    // Files are named prefix_imagecount.tif, e.g. img_0.tif or seas1_0.tif.
                    string outFile = string.Format(@"{0}\{1}_{2}.tif", BuildFolder, GetLayerName(layer, c), ImageCount);

                    if (TextureFilter.ContainsStepType(GetOutputType(layer)))
                    {
                        // GetStepOfType takes a 1-based index, so c + 1 selects the (c+1)-th step
                        // of that type.
                        Mat ximage = TextureFilter.GetStepOfType(GetOutputType(layer), c + 1).GetImage(0, cell, bbox, null);
                        Image<Gray, byte>[] images = new Image<Gray, byte>[ximage.NumberOfChannels];
                        Mat[] xsplit = ximage.Split();
                        for (int x = 0; x < xsplit.Length; x++)
                        {
                            images[x] = xsplit[x].ToImage<Gray, byte>();
                        }
                        // An output with zero width or height writes neither a file nor an INF
                        // source.
                        if (images[0].Width > 0 && images[0].Height > 0)
                        {
                            // For the blend layer, the whole output is masked with 0 outside the
                            // polygons, matching the blend NullValue of 0.
                            if (maskImage != null && layer == ResampleLayer.Blend)
                            {
                                images = ApplyMask(images, maskImage, 0);
                            }
                            else if (maskImage != null && BlendMask != -1 && images.Length > BlendMask)
                            {
                                Image<Gray, byte> layerMask = images[BlendMask];
                                Image<Gray, byte>[] array = new Image<Gray, byte>[] { layerMask };
                                array = ApplyMask(array, maskImage, 0);
                                images[BlendMask] = array[0];
                            }
                            else if (maskImage != null && maskImage != null)
                            {
                                if (BlendMask != -1 || WaterMask != -1)
                                {
                                    Array.Resize(ref images, images.Length + 1);
                                    if (maskImage.Size != images[0].Size)
                                    {
                                        images[images.Length - 1] = maskImage.Resize(images[0].Size.Width, images[0].Size.Height, Inter.Cubic);
                                    }
                                    else
                                    {
                                        images[images.Length - 1] = maskImage;
                                    }
                                }
                            }

                            // blendMask keeps either the blend output or the imagery's inline
                            // blend channel for the water step below.
                            if (layer == ResampleLayer.Blend)
                            {
                                blendMask = images[0];
                            }
                            else if (layer == ResampleLayer.Imagery && BlendMask != -1 && images.Length > BlendMask)
                            {
                                blendMask = images[BlendMask];
                            }
                            if (layer == ResampleLayer.Water)
                            {
                                if (TextureFilter.ContainsStepType(GetOutputType(ResampleLayer.Blend)))
                                {
                                    // ThresholdBinary with threshold 0 maps every non-zero blend
                                    // pixel to 255. The water output therefore keeps its values
                                    // wherever the blend mask is non-zero and is filled with 255
                                    // elsewhere, matching the water NullValue of 255.
                                    Image<Gray, byte> maskWater = blendMask.ThresholdBinary(new Gray(0), new Gray(255));
                                    images = ApplyMask(images, maskWater, 255);
                                }
                                else if (maskImage != null)
                                {
                                    images = ApplyMask(images, maskImage, 255);
                                }
                            }

                            // All channels are saved in one GeoTIFF. For empty rasters, the cell
                            // extent is passed instead of the buffered raster bounds.
                            GDALRaster rasterType = new GDALRaster(images);
                            rasterType.SetULLR(bbox);
                            rasterType.SaveImage(outFile, "GTiff", isEmpty ? cell.Extends : bbox, images.Length);

                            // c + 1 is the 1-based season number used for the season variation and
                            // the channel offsets.
                            WriteINFSource(layer, outFile, c + 1);
                        }
                    }
                    else if (layer == ResampleLayer.Blend && maskImage != null && WaterMask == -1 && BlendMask == -1)
                    {
                        // if only a mask filter is present, also add that to the resample, and set it as the blend mask.
                        GDALRaster rasterType = new GDALRaster(new Image<Gray, byte>[] { maskImage });
                        rasterType.SetULLR(bbox);
                        rasterType.SaveImage(outFile, "GTiff", isEmpty ? cell.Extends : bbox, 1);

                        // CountActiveLayers counts this mask-only source under the same
                        // conditions, so the header total includes it.
                        WriteINFSource(layer, outFile, c + 1);
                    }
                }
            }
            // ImageCount rises once per raster, after all of its layers.
            ImageCount++;
        }

        /// <summary>
        /// The new step instances serve only as type keys for ContainsStepType, GetStepOfType and
        /// StepTypeCount. Any value other than the five layers throws.
        /// </summary>
        CVStep GetOutputType(ResampleLayer layer)
        {
            if (layer == ResampleLayer.Imagery)
            {
                return new CVOutputImage();
            }
            else if (layer == ResampleLayer.Blend)
            {
                return new CVOutputBlendmask();
            }
            else if (layer == ResampleLayer.Water)
            {
                return new CVOutputWatermask();
            }
            else if (layer == ResampleLayer.Night)
            {
                return new CVOutputNight();
            }
            else if (layer == ResampleLayer.Season)
            {
                return new CVOutputSeason();
            }
            throw new Exception("Layer type not supported");
        }
        
        /// <summary>
        /// Returns new images in which each channel keeps its pixels where the mask is non-zero and
        /// takes the intensity value elsewhere; the input array is left unchanged. The mask is
        /// sized to the first channel with cubic interpolation, so all channels are expected to
        /// share that size, and interpolated values above 0 count as inside. Example: where the
        /// mask is 0 and the intensity is 255, every channel becomes 255.
        /// </summary>
        Image<Gray, byte>[] ApplyMask(Image<Gray, byte>[] raster, Image<Gray, byte> mask, int intensity)
        {
            Image<Gray, byte> maskImage;
            if (raster[0].Size.Width != mask.Size.Width || raster[0].Size.Height != mask.Size.Height)
            {
                maskImage = mask.Resize(raster[0].Size.Width, raster[0].Size.Height, Inter.Cubic);
            }
            else
            {
                maskImage = mask.Copy();
            }

            Image<Gray, byte>[] newImage = new Image<Gray, byte>[raster.Length];
            for (int c = 0; c < raster.Length; c++)
            {
                newImage[c] = new Image<Gray, byte>(raster[c].Size.Width, raster[c].Size.Height, new Gray(intensity));
                raster[c].Copy(newImage[c], maskImage);
            }

            return newImage;
        }

        /// <summary>
        /// Used on success. On failure Process calls CloseINF alone, so a partial INF gets no
        /// destination section.
        /// </summary>
        public void WriteINFFooterAndClose(string outputFolder, string outputBaseName)
        {
            WriteINFFooter(outputFolder, outputBaseName);
            CloseINF();
        }

        public void CloseINF()
        {
            InfWriter.Close();
        }

        /// <summary>
        /// Counts the INF sources one raster produces. Each layer adds its number of output steps,
        /// an Imagery output whose first input comes from a CVNull step adds one less, and a mask
        /// filter with no blend output and no inline channels adds one blend source. Example: one
        /// image, two season and one blend step give 4.
        /// </summary>
        private int CountActiveLayers()
        {
            int count = 0;
            foreach (ResampleLayer layer in Enum.GetValues(typeof(ResampleLayer)))
            {
                if (TextureFilter.ContainsStepType(GetOutputType(layer)))
                {
                    if (layer == ResampleLayer.Imagery
                        && TextureFilter.GetStepOfType(GetOutputType(layer), 1).InputConnectors[0].ConnectedOutputConnector.DetectionStep is CVNull)
                    {
                        count--;
                    }
                    count += TextureFilter.StepTypeCount(GetOutputType(layer));
                }
                else if (layer == ResampleLayer.Blend && MaskFilter.Length > 0 && BlendMask == -1 && WaterMask == -1)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// A single raster with at most one active layer gets no MultiSource block. Otherwise
        /// NumberOfSources is rasters times active layers, e.g. 3 rasters with 4 layers each give
        /// 12.
        /// </summary>
        private void WriteINFHeader(int numImages)
        {
            IsSingleSource = true;
            InfSourceCount = 1;
            if (numImages > 1 || CountActiveLayers() > 1)
            {
                IsSingleSource = false;
                InfWriter.WriteLine("[Source]");
                InfWriter.WriteLine("Type = MultiSource");
                InfWriter.WriteLine("NumberOfSources = " + (numImages * CountActiveLayers()).ToString());
            }
        }

        /// <summary>
        /// SourceDir "." with a bare file name refers to the TIFF beside resample.inf in the build
        /// folder. seasonCount is 1 for every layer except Season.
        /// </summary>
        private void WriteINFSource(ResampleLayer layer, string filename, int seasonCount)
        {
            if (IsSingleSource)
            {
                InfWriter.WriteLine("[Source]");
            }
            else
            {
                InfWriter.WriteLine("[Source" + InfSourceCount.ToString() + "]");
            }
            InfWriter.WriteLine("Type                = GeoTIFF");
            InfWriter.WriteLine("SourceDir           = \".\"");
            InfWriter.WriteLine("SourceFile          = \"" + Path.GetFileName(filename) + "\"");
            // Imagery takes season definition 0, and the n-th season output takes definition n.
            switch (layer)
            {
                case ResampleLayer.Imagery:
                    WriteINFSourceImagery(layer, GetSeasonVariation(0));
                    break;
                case ResampleLayer.Season:
                    WriteINFSourceImagery(layer, GetSeasonVariation(seasonCount), seasonCount);
                    break;
                case ResampleLayer.Water:
                    WriteINFSourceWaterMask();
                    break;
                case ResampleLayer.Blend:
                    WriteINFSourceBlendMask();
                    break;
                case ResampleLayer.Night:
                    WriteINFSourceNight();
                    break;
                default:
                    throw new Exception("Unexpected resample layer " + layer.ToString());
            }
            InfSourceCount++;
        }

        /// <summary>
        /// Channel references are written as source.channel. InfSourceCount + 1 - seasonCount is
        /// the first source of this layer for the current raster, and GetOffset adds the distance
        /// to the mask layer. With sources img 1, seas0 2, seas1 3, bmask 4 and wmask 5, the second
        /// season (source 3, seasonCount 2) gets base 2, blend 2 + 2 = 4 and water 2 + 3 = 5.
        /// </summary>
        private void WriteINFSourceImagery(ResampleLayer layer, string season, int seasonCount = 1)
        {
            InfWriter.WriteLine("Layer               = Imagery");
            // The NIGHT setting overrides any season definition.
            if (this.ImageVariation == eDayNight.NIGHT)
            {
                InfWriter.WriteLine("Variation           = LightMap");
            } 
            else
            {
                InfWriter.WriteLine("Variation           = {0}", season);
            }
            // Any blend output, inline mask or mask filter produces NullValue ",,,,0"; the RGB
            // noData value applies only when none of these exist.
            if (BlendMask != -1 || (WaterMask != -1 && MaskFilter.Length > 0))
            {
                InfWriter.WriteLine("NullValue           = ,,,,0");
            }
            else if (TextureFilter.ContainsStepType(GetOutputType(ResampleLayer.Blend)) || MaskFilter.Length > 0)
            {
                InfWriter.WriteLine("NullValue           = ,,,,0");
            }
            else if (HasNullValue)
            {
                InfWriter.WriteLine("NullValue           = {0},{1},{2}", NullValue.R, NullValue.G, NullValue.B);
            }
            if (WaterMask != -1)
            {
                InfWriter.WriteLine("Channel_LandWaterMask   = {0}.{1}", InfSourceCount + 1 - seasonCount, WaterMask);
            }
            else if (TextureFilter.ContainsStepType(GetOutputType(ResampleLayer.Water)))
            {
                InfWriter.WriteLine("Channel_LandWaterMask   = {0}.0", InfSourceCount + 1 - seasonCount + GetOffset(layer, ResampleLayer.Water));
            }
            // With BlendMask 3 and no inline water channel, blend is read from channel 3 and
            // land/water from channel 4 of the same source.
            if (BlendMask != -1)
            {
                InfWriter.WriteLine("Channel_BlendMask   = {0}.{1}", InfSourceCount + 1 - seasonCount, BlendMask);
                if (WaterMask == -1)
                {
                    InfWriter.WriteLine("Channel_LandWaterMask   = {0}.{1}", InfSourceCount + 1 - seasonCount, BlendMask + 1);
                }
            }
            else if (WaterMask != -1 && BlendMask == -1 && MaskFilter.Length > 0)
            {
                InfWriter.WriteLine("Channel_BlendMask   = {0}.{1}", InfSourceCount + 1 - seasonCount, WaterMask != -1 ? 4 : 3);
                if (WaterMask == -1)
                {
                    InfWriter.WriteLine("Channel_LandWaterMask   = {0}.{1}", InfSourceCount + 1 - seasonCount, 4);
                }
            }
            else if (TextureFilter.ContainsStepType(GetOutputType(ResampleLayer.Blend)) || MaskFilter.Length > 0)
            {
                InfWriter.WriteLine("Channel_BlendMask   = {0}.0", InfSourceCount + 1 - seasonCount + GetOffset(layer, ResampleLayer.Blend));
            }
        }

        /// <summary>
        /// Walks the layers in enum order, adding each layer's StepTypeCount, or one for a blend
        /// source made from the mask filter. Returns how many sources lie between the first source
        /// of fromLayer and the first of toLayer. For image, two seasons, blend and water, this
        /// gives 2 from Season to Blend and 3 from Season to Water.
        /// </summary>
        private int GetOffset(ResampleLayer fromLayer, ResampleLayer toLayer)
        {
            int from = -1;
            int to = -1;
            int count = 0;
            foreach (ResampleLayer layer in Enum.GetValues(typeof(ResampleLayer)))
            {
                if (layer == fromLayer)
                {
                    from = count;
                }
                else if (layer == toLayer)
                {
                    to = count;
                }

                if (TextureFilter.ContainsStepType(GetOutputType(layer)))
                {
                    count += TextureFilter.StepTypeCount(GetOutputType(layer));
                }
                else if (layer == ResampleLayer.Blend && MaskFilter.Length > 0)
                {
                    count++;
                }
            }
                
            return to - from;
        }

        /// <summary>
        /// One 8-bit band resampled with Gaussian. The NullValue of 255 matches the fill
        /// GenerateImages writes outside the mask for water.
        /// </summary>
        private void WriteINFSourceWaterMask()
        {
            InfWriter.WriteLine("Layer               = None");
            InfWriter.WriteLine("SamplingMethod      = Gaussian");
            InfWriter.WriteLine("nBands              = 1");
            InfWriter.WriteLine("SampleType          = UINT8");
            InfWriter.WriteLine("NullValue           = 255");
        }

        /// <summary>
        /// Same as the water mask except for a null value of 0, matching the 0 fill written outside
        /// the polygon mask for blend.
        /// </summary>
        private void WriteINFSourceBlendMask()
        {
            InfWriter.WriteLine("Layer               = None");
            InfWriter.WriteLine("SamplingMethod      = Gaussian");
            InfWriter.WriteLine("nBands              = 1");
            InfWriter.WriteLine("SampleType          = UINT8");
            InfWriter.WriteLine("NullValue           = 0");
        }

        /// <summary>
        /// Night has a single source, so InfSourceCount itself is the base, and the offset leads to
        /// the blend source of the same raster.
        /// </summary>
        private void WriteINFSourceNight()
        {
            InfWriter.WriteLine("Layer               = Imagery");
            InfWriter.WriteLine("Variation           = LightMap");
            if (TextureFilter.ContainsStepType(GetOutputType(ResampleLayer.Blend)) || MaskFilter.Length > 0)
            {
                InfWriter.WriteLine("Channel_BlendMask   = " + (InfSourceCount + GetOffset(ResampleLayer.Night, ResampleLayer.Blend)).ToString() + ".0");
                InfWriter.WriteLine("NullValue           = ,,,,0");
            }
        }

        /// <summary>
        /// DestDir joins the current working directory with the folder argument, so that folder is
        /// read as a relative path. LOD example: "-1;17" writes "Auto,17" and "12;-1" writes
        /// "12,Auto".
        /// </summary>
        private void WriteINFFooter(string sceneryFolder, string baseName)
        {
            InfWriter.WriteLine("[Destination]");
            InfWriter.WriteLine("DestDir             = \"" + Directory.GetCurrentDirectory() + @"\" + sceneryFolder + "\""); 
            InfWriter.WriteLine("DestBaseFileName    = \"" + baseName + "\"");
            InfWriter.WriteLine("DestFileType        = BGL");
            if (MinimumLOD == -1 && MaximumLOD == -1)
            {
                InfWriter.WriteLine("LOD                 = Auto");
            }
            else if (MinimumLOD == -1)
            {
                InfWriter.WriteLine("LOD                 = Auto,{0}", MaximumLOD);
            }
            else if (MaximumLOD == -1)
            {
                InfWriter.WriteLine("LOD                 = {0},Auto", MinimumLOD);
            }
            else
            {
                InfWriter.WriteLine("LOD                 = {0},{1}", MinimumLOD, MaximumLOD);
            }
            InfWriter.WriteLine("CompressionQuality  = {0}", Compression);
        }

        /// <summary>
        /// Index 0 serves the main imagery and n the n-th season. A list shorter than needed makes
        /// the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        private string GetSeasonVariation(int index)
        {
            return SeasonDefinition.GetVariation(SeasonDefinitions[index]);
        }
    }
}
