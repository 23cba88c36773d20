/*
 * Saves each raster feature that matches the filter as an image file, in cells that pass an
 * optional polygon filter. Files are numbered by a counter that runs across all cells. When an
 * optional texture filter chain file is given, it is loaded and validated once before the loop,
 * and any failure ends the step before anything is written. Each feature's image is then set as
 * the chain's input, and the chain output replaces the feature's image before saving. That is why
 * the input for a feature must be set right before its output is read.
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
using System.Runtime.InteropServices;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Exports raster features to image files through GDAL, optionally after passing them through a
    /// texture filter chain.
    /// </summary>
    public class ExportGdal : ProcStep
    {
        /// <summary>
        /// Process reads the arguments by position; the sixth, textureFilter, is optional and is
        /// only read when more than five arguments are present.
        /// </summary>
        public ExportGdal() :
            base("ExportGDAL", "Export raster features to image file.", [5, 6], SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to export.");
            AddArgumentDefinition(StepArgumentType.GdalFormat, "format", "Image format to export to.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Basename of the files to be exported.");
            AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to export to.");
            AddArgumentDefinition(StepArgumentType.FilterOrNone, "filterInside", "Filter to select polygons. Only features inside these polygons will be exported. Use NONE to export all features.");
            AddArgumentDefinition(StepArgumentType.Filename, "textureFilter", "Optional, texture filter to apply to the raster data before exporting.");
        }

        override public void Process(List<GridCell> cells, string[] arguments)
        {
            // Each selected feature is later cast to RasterFeature, so the user filter is narrowed
            // to raster features first.
            string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "RASTER");
            string format = arguments[1];
            string basename = arguments[2];
            string folder = arguments[3];
            string filterin = arguments[4];
            // The literal NONE turns off the inside test, so every cell is processed.
            bool useFilterIn = filterin != "NONE";

            string textureFilter = string.Empty;
            if (arguments.Length > 5)
            {
                textureFilter = arguments[5];
            }

            RaiseEventLogMessage($"Exporting images with basename {basename} for all features that match filter {filter}", EventLogLevel.Information);

            int nCells = cells.Count;
            int cellIndex = 0;
            int nFeatures = 0;

            // The evaluators are built once and reused for every cell.
            FilterEvaluator featureFilter = new FilterEvaluator(filter);
            FilterEvaluator filterFilter = null;
            if (useFilterIn)
            {
                filterFilter = new FilterEvaluator(filterin);
            }
            TextureFilterChain? tfc = null;
            // An empty string means no chain, and then images are saved as they are.
            if (textureFilter != string.Empty)
            {
                tfc = TextureFilterChain.Load(textureFilter, false, "textureFilter");
                if ( tfc == null)
                {
                    RaiseEventLogMessage("Failed to load texture filter configuration file " + textureFilter, EventLogLevel.Error);
                    return;
                }
                if ( !tfc.Validate())
                {
                    RaiseEventLogMessage("The texture filter could not be validated " + textureFilter, EventLogLevel.Error);
                    return;
                }
                RaiseEventLogMessage("Applying texture filter " + textureFilter + " to image before export", EventLogLevel.Information);
            }


            foreach (GridCell cell in cells)
            {
                if (useFilterIn)
                {
                    // A cell is skipped entirely unless at least one feature matches the inside
                    // filter.
                    if (cell.FilteredFeatures(filterFilter).Count == 0)
                    {
                        continue;
                    }
                }

                List<BaseFeature> features = cell.FilteredFeatures(featureFilter);

                foreach (BaseFeature feature in features)
                {
                    // The counter goes up before the name is built, so numbering starts at 1. It
                    // also goes up for features that are later skipped for missing raster data, so
                    // the numbers can have gaps.
                    nFeatures++;

                    string ext = GdalHelper.GetExtension(format);

                    // The number runs across all cells, so file names stay unique over the whole
                    // export.
                    string fn = $"{basename}_{nFeatures}.{ext}";

                    // With one feature in one cell, the plain basename is used without a number.
                    if (features.Count == 1 && cells.Count == 1)
                    {
                        fn = $"{basename}.{ext}";
                    }
                    string fname = Path.Combine(folder, fn);
                    // A path with no colon is taken as relative and anchored to the current
                    // directory.
                    if ( fname.Contains(':') == false)
                    {
                        fname = Path.Combine(Directory.GetCurrentDirectory(), fname);
                    }
                    RasterFeature rf = feature as RasterFeature;
                    // With no chain the four-band default is used as it stands.
                    int nBands = 4; //Assume output should have 4 bands if no texture filter is selected.
                    if ( tfc != null)
                    {
                        IInputArray inputImage = rf.GetRasterData();
                        Image<Rgba, Byte>? castInputImage = null;
                        if (inputImage == null)
                        {
                            RaiseEventLogMessage("Failed to read raster data, skipping.", EventLogLevel.Warning);
                            // Only the chain path reads the raster data here. A feature without it
                            // gets no file but still uses up its number.
                            continue;
                        }
                        if (inputImage is Image<Rgba, Byte>)
                        {
                            castInputImage = inputImage as Image<Rgba, Byte>;
                        }
                        else if (inputImage is Image<Rgb, Byte>)
                        {
                            // RGB input is converted to RGBA, so the chain always receives
                            // four-channel 8-bit data.
                            castInputImage = (inputImage as Image<Rgb, Byte>)!.Convert<Rgba, Byte>();
                        }
                        else
                        {
                            // Unlike feature detection, unsupported pixel types here throw and end
                            // the step instead of skipping the feature.
                            throw new InvalidDataException("Unexpected image type " + inputImage.GetType()!.ToString());
                        }

                        BoundingBox featureBb = rf.GetBoundingBox();
                        tfc.InputImage.SetInputImage(castInputImage!.Mat);
                        // The chain output is split into single channels, and each channel is
                        // converted to an 8-bit gray image for SetImage.
                        var output = tfc.OutputImage.GetImage(0, cell, featureBb).Split();
                        Image<Gray, Byte>[] castOutput = new Image<Gray, Byte>[output.Length];
                        for (int band=0; band<output.Length; band++)
                        {
                            castOutput[band] = output[band].ToImage<Gray, Byte>();
                        }
                        // The raster feature's image is replaced by the filtered bands before
                        // saving.
                        rf.SetImage( castOutput, featureBb);
                        // The saved band count follows the filter output, not the four-band
                        // default.
                        nBands = output.Length;

                    }
                    // nBands is 4 unless the chain ran, in which case it is the number of bands
                    // the chain produced.
                    rf.SaveImage(fname, format, nBands);
                }
                // Progress is reported only for cells that were not skipped, and it uses the count
                // before this cell. So it never reaches 1, and no final value is sent after the
                // loop.
                RaiseProgressMessage((Convert.ToDouble(cellIndex) / Convert.ToDouble(nCells)), "Exporting image");
                cellIndex++;
            }
            RaiseEventLogMessage($"Exported {nFeatures} images" , EventLogLevel.Information);
        }
    }
}
