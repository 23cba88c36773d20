/*
 * Builds new rasters by picking single bands from pairs of raster features and writes each one to
 * a file in a GDAL format. In each cell, optionally only when a polygon filter matches, the i-th A
 * raster is paired with the i-th B raster. Both are split into 8-bit gray bands, and the outBands
 * rule picks up to four of them through NumberOfBands and GetOutputRasterAndBand. Output images
 * are numbered by one running counter across all cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Emgu.CV;
using Emgu.CV.Structure;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps
{
    public class ExportGdalCombined : ProcStep
    {
        #region Constructors

        public ExportGdalCombined() : base(
            "ExportGDALCombined", 
            "Combine two raster features and save the result to file.", 
            new [] { 7 }, 
            SplitGridRequirement.None, 
            ProcStepStatus.ToBeDeprecated, 
            "MergeRasterFeatures")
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

        #region Methods

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filterA = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "RASTER");
            string filterB = FilterEvaluator.LimitFilterToFeatureType(arguments[1], "RASTER");
            string outBands = arguments[2];
            string format = arguments[3];
            string basename = arguments[4];
            string folder = arguments[5];
            string filterInside = arguments[6];
            // Any value other than the exact literal NONE is treated as a filter, so this check is
            // case-sensitive.
            bool restrictExportToPolygon = (filterInside != "NONE");

            RaiseEventLogMessage($"Construction image from {filterA} and {filterB} using band rule {outBands} and saving with basename {basename}");
            int totalCount = cells.Count;
            int count2 = 0;
            int imgNum = 0;

            FilterEvaluator filterEvalInside = null;
            if (restrictExportToPolygon)
            {
                filterEvalInside = new FilterEvaluator(filterInside);
            }
            FilterEvaluator filterEvalA = new FilterEvaluator(filterA);
            FilterEvaluator filterEvalB = new FilterEvaluator(filterB);
            foreach (GridCell cell in cells)
            {
                // With a polygon filter, a cell is exported only if at least one feature in it
                // matches that filter. Skipped cells also do not advance the progress counter.
                if (!restrictExportToPolygon || cell.FilteredFeatures(filterEvalInside).Count > 0)
                {
                    var rastersA = cell.FilteredFeatures(filterEvalA);
                    var rastersB = cell.FilteredFeatures(filterEvalB);
                    for (int i=0; i < rastersA.Count && i < rastersB.Count; i++)
                    {
                        imgNum++;
                        string extension = Gdal.GetExtension(format);
                        // imgNum runs across all cells, so names go basename_1, basename_2 and so
                        // on. The number is dropped only when there is a single cell and a single
                        // A raster.
                        string fname = $"{basename}_{imgNum}.{extension}";
                        if (rastersA.Count == 1 && cells.Count == 1)
                        {
                            fname = $"{basename}.{extension}";
                        }

                        string exportFile = Path.Combine(folder, fname);
                        // A path without a colon is taken as relative and prefixed with the
                        // current directory. A path holding a drive letter is left as it is.
                        if (!exportFile.Contains(":"))
                        {
                            exportFile = Path.Combine(Directory.GetCurrentDirectory(), exportFile);
                        }

                        RasterFeature rasterA = rastersA[i] as RasterFeature;
                        // The B list is indexed by the same i as A; A rasters without a matching
                        // B raster are not exported.
                        RasterFeature rasterB = rastersB[i] as RasterFeature;
                        Image<Gray, byte>[] bandsA = SplitImage(rasterA.GetRasterData());
                        Image<Gray, byte>[] bandsB = SplitImage(rasterB.GetRasterData());
                        int numberOfBands = NumberOfBands(outBands);
                        Image<Gray, byte>[] bands = new Image<Gray, byte>[numberOfBands];
                        for (int j = 0; j < numberOfBands; j++)
                        {
                            int rasterNo;
                            int bandNo;
                            GetOutputRasterAndBand(outBands, j, out rasterNo, out bandNo);
                            if (rasterNo == 0)
                            {
                                bands[j] = bandsA[bandNo];
                            }
                            else
                            {
                                bands[j] = bandsB[bandNo];
                            }
                        }
                        RasterFeature combined = new RasterFeature();
                        // The combined raster is placed at A's bounding box; B's position is not
                        // used.
                        combined.SetImage(bands, rasterA.GetBoundingBox());
                        combined.SaveImage(exportFile, format);
                    }
                    
                    RaiseProgressMessage(Convert.ToDouble(count2) / Convert.ToDouble(totalCount), "Combining raster");
                    count2++;
                }
            }
            RaiseEventLogMessage($"Exported {imgNum} images");
        }

        /// <summary>
        /// Only 8-bit RGBA and RGB images can be split. RGBA is checked first, and any other image
        /// type throws InvalidDataException.
        /// </summary>
        private Image<Gray, byte>[] SplitImage(IImage img)
        {
            if (img is Image<Rgba, byte>)
            {
                return (img as Image<Rgba, byte>).Split();
            }
            if (img is Image<Rgb, byte>)
            {
                return (img as Image<Rgb, byte>).Split();
            }
            throw new InvalidDataException($"Unexpected image type {img.GetType()}");
        }

        /// <summary>
        /// Counts rule entries up to the first -1, capped at four: "A2;A1;B0;-1" gives 3 and
        /// "A0;A1;A2;B0" gives 4. Entries after the first -1 are ignored. The rule needs four
        /// entries or a -1 before it runs out; otherwise indexing past the split array throws.
        /// </summary>
        private int NumberOfBands(string outBands)
        {
            string[] tmp = outBands.Split(';');
            for (int i = 0; i < 4; i++)
            {
                if (tmp[i] == "-1")
                {
                    return i;
                }
            }

            return 4;
        }

        /// <summary>
        /// Entries starting with A select raster A (0), and every other prefix selects B (1). The
        /// rest of the entry is the zero-based index into that raster's split bands, so "B2" gives
        /// raster 1, band 2.
        /// </summary>
        private void GetOutputRasterAndBand(string outBands, int index, out int raster, out int band)
        {
            string[] tmp = outBands.Split(';');
            raster = tmp[index].StartsWith("A") ? 0 : 1;
            band = Convert.ToInt32(tmp[index].Substring(1));
        }

        #endregion

    }
}
