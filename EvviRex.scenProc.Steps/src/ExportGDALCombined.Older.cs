/*
 * Combines pairs of raster features found in each grid cell into new images, built band by band
 * from a rule string, and writes them to files. Process reads seven positional arguments, which
 * may include an optional polygon filter that restricts which cells are used. Cells are handled
 * one after another. In each cell, the A and B rasters are paired by index and split into gray
 * bands by SplitImage. NumberOfBands and GetOutputRasterAndBand read the rule string to decide
 * which input band fills each output slot. The result takes raster A's bounding box and is saved
 * in the requested format.
 */
using EvviRex.Interfaces;
using EvviRex.scenProc.DataModel;
using Emgu.CV;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Step to combine the bands of two rasters into a new raster and save it to file.
    /// </summary>
    public class ExportGDALCombined : ProcStep
    {
        #region Constructor
        public ExportGDALCombined() : base("Combine two raster features and save the result to file.", new int[] { 7 }, SplitGridRequirement.After)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filterA", "Filter to select the first set of raster features.");
            AddArgumentDefinition(StepArgumentType.Filter, "filterB", "Filter to select the second set of raster features.");
            AddArgumentDefinition(StepArgumentType.CombineBands, "outBands", "The rule to construct the output bands. Use A# to select select band # from raster A, B# to select band # from raster B or -1 to not use this band.");
            AddArgumentDefinition(StepArgumentType.GdalFormat, "format", "Image format to export to.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Basename of the files to be exported.");
            AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to export to.");
            AddArgumentDefinition(StepArgumentType.FilterOrNone, "filterInside", "Filter to select polygons. Only features inside these polygons will be exported. Use NONE to export all features.");
        }
        #endregion
        #region Public Methods
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            #region Prepare variables
            string filterA = arguments[0];
            // Both filters are limited to the RASTER type with an empty extra condition.
            filterA = FilterEvaluator.LimitFilterToFeatureType(filterA, "RASTER", string.Empty);
            string filterB = arguments[1];
            filterB = FilterEvaluator.LimitFilterToFeatureType(filterB, "RASTER", string.Empty);
            string outBands = arguments[2];
            string format = arguments[3];
            string basename = arguments[4];
            string folder = arguments[5];
            string keepInside = arguments[6];
            // The literal NONE turns off the inside check; any other value is evaluated as a
            // feature filter.
            bool keepInsideApplied = keepInside != "NONE";
            RaiseEventLogMessage($"Construction image from {filterA} and {filterB} using band rule {outBands} and saving with basename {basename}", EventLogLevel.Notice);
            #endregion
            #region Process
            int totalCells = cells.Count;
            int currentCell = 0;
            int exportedCount = 0;
            FilterEvaluator keepFilter = new FilterEvaluator(keepInside, FilterEvaluator.FilterObjectType.Feature);
            FilterEvaluator filterEvalA = new FilterEvaluator(filterA, FilterEvaluator.FilterObjectType.Feature);
            FilterEvaluator filterEvalB = new FilterEvaluator(filterB, FilterEvaluator.FilterObjectType.Feature);
            foreach (GridCell c in cells)
            {
                // With the inside check on, a cell without any matching polygon is skipped
                // entirely and adds no progress report.
                if (keepInsideApplied && c.FilteredFeatures(keepFilter).Count == 0)
                {
                    continue;
                }

                List<BaseFeature> featuresA = c.FilteredFeatures(filterEvalA);
                List<BaseFeature> featuresB = c.FilteredFeatures(filterEvalB);
                // The shorter of the two lists sets the number of pairs, so three A rasters and
                // two B rasters give two images.
                for (int i = 0; i < Math.Min(featuresA.Count, featuresB.Count); i++)
                {
                    exportedCount++;
                    string ext = GDAL.GetExtension(format);
                    // exportedCount keeps growing across all cells, so indexed file names stay
                    // unique for the whole run, such as basename_1 and basename_2.
                    string name = $"{basename}_{exportedCount}.{ext}";
                    // Only featuresA and the cell count are checked, so a single cell with one A
                    // raster drops the index even if B has more.
                    if (featuresA.Count == 1 && cells.Count == 1) // Single cell and feature, don't index filename
                    {
                        name = $"{basename}.{ext}";
                    }
                    string nameFiltered = Path.Combine(folder, name);
                    // A path without a colon is joined to the current directory, while a path with
                    // a drive letter is kept as it is.
                    if (!nameFiltered.Contains(":")) // Assume local path, turn into absolute path
                    {
                        nameFiltered = Path.Combine(Directory.GetCurrentDirectory(), nameFiltered);
                    }

                    // Get rasters and raster features
                    RasterFeature rasterA = featuresA[i] as RasterFeature;
                    // Pairing is by index, so rasters without a partner at the same index are
                    // skipped, and both lists must be in matching order. Both casts assume the filters matched only
                    // RasterFeature objects.
                    RasterFeature rasterB = featuresB[i] as RasterFeature;
                    // Each raster's data is split into one gray image per channel, so band numbers
                    // in the rule index into these arrays.
                    Image<Gray, byte>[] bandsA = SplitImage(rasterA.GetRasterData());
                    Image<Gray, byte>[] bandsB = SplitImage(rasterB.GetRasterData());

                    // Create the output band
                    int numOutBands = NumberOfBands(outBands);
                    // The output has as many slots as NumberOfBands returns, and each slot points
                    // to an existing band image rather than a new one.
                    Image<Gray, byte>[] outBandImages = new Image<Gray, byte>[numOutBands];
                    for (int b = 0; b < numOutBands; b++)
                    {
                        GetOutputRasterAndBand(outBands, b, out int outputBand, out int inputBand);
                        // An outputBand of 0 means raster A; any other value takes the band from
                        // raster B.
                        if (outputBand == 0) // A
                        {
                            outBandImages[b] = bandsA[inputBand];
                        }
                        else
                        {
                            outBandImages[b] = bandsB[inputBand];
                        }
                    }

                    // Store out band and save to file
                    RasterFeature resultRaster = new RasterFeature();
                    // The combined image keeps the bounding box of raster A, so both rasters are
                    // assumed to cover the same area.
                    resultRaster.SetImage(outBandImages, rasterA.GetBoundingBox());
                    resultRaster.SaveImage(nameFiltered, format);
                }
                // Progress is currentCell over the cell count, read before currentCell is
                // incremented.
                RaiseProgressMessage((double)currentCell / (double)totalCells, "Combining raster");
                currentCell++;
            }
            #endregion
            #region End
            RaiseEventLogMessage($"Exported {exportedCount} images", EventLogLevel.Notice);
            #endregion
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// RGBA images split into four gray bands and RGB images into three. Any other image type
        /// raises an exception that names the type.
        /// </summary>
        private Image<Gray, byte>[] SplitImage(IImage img)
        {
            if (img is Image<Rgba, byte>)
            {
                return (img as Image<Rgba, byte>).Split();
            }
            else if (img is Image<Rgb, byte>)
            {
                return (img as Image<Rgb, byte>).Split();
            }
            throw new System.Exception($"Unexpected image type {img.GetType()}");
        }

        /// <summary>
        /// Returns the index of the first -1 among the first four parts, or 4 if there is none. For
        /// example, A0;A1;B0;-1 gives 3. The rule needs four parts unless a -1 comes earlier.
        /// </summary>
        private int NumberOfBands(string outBands)
        {
            string[] parts = outBands.Split(';');
            for (int i = 0; i < 4; i++)
            {
                if (parts[i] == "-1")
                {
                    return i;
                }
            }
            return 4;
        }

        private void GetOutputRasterAndBand(string outBands, int index, out int raster, out int band)
        {
            string[] parts = outBands.Split(';');
            // A part starting with A selects raster 0, and any other first letter selects raster
            // 1.
            raster = parts[index].StartsWith("A") ? 0 : 1;
            // The characters after the first are the band number, used as a zero-based index, so
            // B2 gives raster 1 and band 2, which is the third channel of raster B.
            band = Convert.ToInt32(parts[index].Substring(1));
        }
        #endregion
    }
}
