/*
 * Loads a texture filter chain from a configuration file and checks it before any work: it must
 * load, validate, and have its machine learning steps trained. For each grid cell, every raster
 * feature that matches the filter has its image passed through the chain. The first channel of the
 * chain's output is vectorized into polygon features, which are tagged with the given attribute
 * and the raster's file name and added to the same cell. When a mask filter is given, a mask image
 * drawn from the matching features of that cell is passed to the chain's output. The temporary
 * "textureFilter" folder is removed and the count is logged on every path, including failed loads.
 */
using EvviRex.Geometry;
using BoundingBox = EvviRex.Geometry.BoundingBox;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.DataModel.TextureFilter;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using Emgu.CV;
using Emgu.CV.Structure;

namespace EvviRex.scenProc.Steps
{
    public class DetectFeatures : GenericImporter
    {
        /// <summary>
        /// Shared across calls; set to the current raster feature's box before the no-mask path and
        /// the vectorization read it.
        /// </summary>
        BoundingBox bbox;

        public DetectFeatures() :
            base( "DetectFeatures", "Detect vector features from raster features.", [5, 6], SplitGridRequirement.None, ProcStepStatus.Normal )
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to detect features from.");
            AddArgumentDefinition(StepArgumentType.Filename, "tfcFile", "Filename of the texture filter configuration to use.");
            AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;attribute", "Name for the attribute to add.");
            AddArgumentDefinition(StepArgumentType.String, "value", "Value for the attribute to add.");
            AddArgumentDefinition(StepArgumentType.FilterOrNone, "maskFilter", "Filter to select the features that will be used as a mask for the feature detection. Use NONE to not apply a mask.");
            AddArgumentDefinition(StepArgumentType.DetectFeaturesOptions, "options", "Optional options. DONTPROCESSHOLES specifies that holes will not be processed when reading the features.");
        }

        override public void Process(List<GridCell> cells, string[] arguments)
        {
            // Narrows the user filter to raster features, which the inner loop casts to
            // RasterFeature.
            string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "RASTER");
            string textureFilter = StripQuotes(arguments[1]);
            string attribute = Attributes.GetCategoryName(arguments[2]);
            AttributeType attributeType = Attributes.GetCategoryAttributeType(arguments[2]);
            string val = arguments[3];
            string mask = arguments[4];
            // The literal NONE turns masking off; the comparison is case-sensitive.
            bool useMask = mask != "NONE";
            bool processHoles = true;
            // The options argument is optional. Any text containing DONTPROCESSHOLES turns hole
            // processing off; otherwise holes are processed.
            if ( arguments.Length > 5)
            {
                if ( arguments[5].Contains("DONTPROCESSHOLES"))
                {
                    processHoles = false;
                }
            }

            RaiseEventLogMessage("Starting feature detection...", EventLogLevel.Information);
            int nDetectedFeatures = 0;
            // The name passed here matches the folder that TempFolder.Remove receives at the end
            // of Process.
            TextureFilterChain tfc = TextureFilterChain.Load(textureFilter, false, "textureFilter");
            // Each failed check logs an error and skips all detection, but control still reaches
            // the cleanup and the final "Added 0 features" message.
            if ( tfc == null)
            {
                RaiseEventLogMessage("Failed to load texture filter configuration file " + textureFilter, EventLogLevel.Error);
            }
            else if ( ! tfc.Validate())
            {
                RaiseEventLogMessage("The texture filter could not be validated " + textureFilter, EventLogLevel.Error);
            }
            else if ( tfc.GetMlStepsTrainingStatus() == MlStepTrainingStatus.Untrained)
            {
                RaiseEventLogMessage("The machine learning step is not trained, please train the step in the texture editor first", EventLogLevel.Error);
            }
            else
            {
                // An outdated training only warns, and detection still runs with the current
                // training.
                if (tfc.GetMlStepsTrainingStatus() == MlStepTrainingStatus.OutdatedTraining)
                {
                    RaiseEventLogMessage("The machine learning step training is outdated, you probably want to retrain it in the texture editor first", EventLogLevel.Warning);
                }
                FilterEvaluator featureFilter = new FilterEvaluator(filter);
                FilterEvaluator maskFilter = null;
                if (useMask)
                {
                    maskFilter = new FilterEvaluator(mask);
                }
                int nCells = cells.Count;
                int index = 0;
                foreach (GridCell cell in cells)
                {
                    // Progress is reported before the increment, so with 4 cells it reports 0,
                    // 0.25, 0.5 and 0.75, never 1.
                    RaiseProgressMessage((Convert.ToDouble(index) / Convert.ToDouble(nCells)), "Detecting features");
                    index++;
                    // Stays empty when masking is off, and is not read in that case.
                    List<BaseFeature> maskFeatures = new List<BaseFeature>();
                    if (useMask)
                    {
                        // The mask features are fetched once per cell and shared by every raster
                        // feature in that cell.
                        maskFeatures = cell.FilteredFeatures(maskFilter);
                    }

                    foreach (BaseFeature feature in cell.FilteredFeatures(featureFilter))
                    {
                        RasterFeature rasterFeature = feature as RasterFeature;
                        IInputArray inputImage = rasterFeature.GetRasterData();
                        if (inputImage == null)
                        {
                            RaiseEventLogMessage("Failed to read raster data, skipping.", EventLogLevel.Warning);
                            continue;
                        }

                        Image<Rgba, byte> castInputImage;
                        // Normalizes the raster to 8-bit RGBA. RGB and grayscale images are
                        // converted, and any other pixel type is logged and skipped.
                        switch (inputImage)
                        {
                            case Image<Rgba, Byte> image:
                                castInputImage = image;
                                break;
                            case Image<Rgb, Byte> image:
                                castInputImage = image.Convert<Rgba, Byte>();
                                break;
                            case Image<Gray, Byte> _:
                                castInputImage = (inputImage as Image<Gray, Byte>)!.Convert<Rgba, Byte>();
                                break;
                            default:
                                RaiseEventLogMessage($"Unsupported image type {inputImage.GetType()}, skipping", EventLogLevel.Warning);
                                continue;
                        }

                        // Empty rasters are skipped without a log message.
                        if (castInputImage.Size.Width == 0 || castInputImage.Size.Height == 0)
                        {
                            continue;
                        }
                        // Must be set before GetImage below, because the chain reads its input
                        // from here for this raster.
                        tfc.InputImage.SetInputImage(castInputImage.Mat);
                        // The no-mask filter chain and the vectorization use the raster's bounds to
                        // map pixel coordinates to and from world coordinates.
                        bbox = rasterFeature.GetBoundingBox();

                        Image<Gray, Byte> castOutput;
                        if (useMask == false) 
                        {
                            // Only the first channel of the chain's output is kept, as a grayscale
                            // image for vectorization.
                            castOutput = tfc.OutputImage.GetImage(0, cell, bbox).Split()[0].ToImage<Gray, Byte>(false);
                        }
                        else
                        { 
                            BoundingBox featureBbox = feature.GetBoundingBox();
                            // The mask has the same pixel size as the input image and covers the
                            // feature's own bounds, so mask pixels line up with raster pixels.
                            Image<Gray, Byte> maskImage = FeatureMasker.GetMaskImage(maskFeatures, castInputImage.Size.Width, castInputImage.Size.Height, featureBbox, 1, 0, null, 255);
                            castOutput = tfc.OutputImage.GetImage(0, cell, featureBbox, null, maskImage.Mat).Split()[0].ToImage<Gray, Byte>(false);
                        }
                        // The raster's bounds map polygon vertices from pixel space back to world
                        // coordinates.
                        var polygonFeatures = RasterToPolygon.VectorizePolygons(castOutput, bbox, processHoles);
                        foreach (PolygonFeature newPoly in polygonFeatures)
                        {
                            // Each new polygon records the source raster's file name and the
                            // requested attribute before it joins the cell.
                            newPoly.SetFileAttribute(rasterFeature.FileName);
                            newPoly.AddAttribute(attribute, val, attributeType, false);
                            cell.Features.Add(newPoly);
                            nDetectedFeatures++;
                        }

                    }
                }
            }
            // Reached after both success and every error branch.
            TempFolder.Remove("textureFilter");
            RaiseEventLogMessage($"Added {nDetectedFeatures} features", EventLogLevel.Information);
        }
    }
}
