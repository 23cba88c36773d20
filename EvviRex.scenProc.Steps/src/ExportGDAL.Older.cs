/*
 * Saves every raster feature that matches a filter as an image file in the chosen GDAL format, one
 * file per feature. An optional second filter decides which cells take part at all. File names use
 * a running number across all cells. Relative folders are resolved against the current directory
 * before RasterFeature.SaveImage is called.
 */
using EvviRex.scenProc.DataModel;
using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.scenProc.Steps
{
    public class ExportGDAL : ProcStep
    {
        public ExportGDAL() :
            base("Export raster features to image file.",
            new[] { 5 }, SplitGridRequirement.After, ProcStepStatus.Normal, LicenseHelper.ProductFeatures.Free, "None")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to export.");
            AddArgumentDefinition(StepArgumentType.GdalFormat, "format", "Image format to export to.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Basename of the files to be exported.");
            AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to export to.");
            AddArgumentDefinition(StepArgumentType.FilterOrNone, "filterInside", "Filter to select polygons. Only features inside these polygons will be exported. Use NONE to export all features.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            var filter = arguments[0];
            // The cast to RasterFeature below relies on this narrowing of the filter to the RASTER
            // type.
            filter = FilterEvaluator.LimitFilterToFeatureType(filter, "RASTER");

            var format = arguments[1];
            var basename = arguments[2];
            var folder = arguments[3];
            float noDataValue = -9999f;

            var filterInside = arguments[4];
            bool hasFilterInside = filterInside != "NONE";

            RaiseEventLogMessage(string.Format("Exporting images with basename {0} for all features that match filter {1}", basename, filter), EvviRex.Interfaces.EventLogLevel.Information);

            int cellCount = cells.Count;
            int cellCounter = 0;
            int count = 0;

            FilterEvaluator filterEvaluator = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);
            FilterEvaluator filterEvaluatorInside = null;
            if (hasFilterInside)
            {
                filterEvaluatorInside = new FilterEvaluator(filterInside, FilterEvaluator.FilterObjectType.Feature);
            }
            foreach (var cell in cells)
            {
                // A cell takes part when at least one of its features matches filterInside; the
                // features exported from it are then chosen by filter alone.
                if ((!hasFilterInside) || (cell.FilteredFeatures(filterEvaluatorInside).Count > 0))
                {
                    var cellFeatures = cell.FilteredFeatures(filterEvaluator);
                    foreach (var feat in cellFeatures)
                    {
                        count++;
                        var extension = DataModel.GDAL.GetExtension(format);
                        // count is raised before use, so numbering starts at 1 and keeps running
                        // across cells: img_1 and img_2 in the first cell, img_3 in the next.
                        string filename = String.Format("{0}_{1}.{2}", basename, count, extension);
                        // The bare basename is used only when there is one cell and it yields
                        // exactly one feature.
                        if ((cellFeatures.Count == 1) && (cells.Count == 1))
                            filename = String.Format("{0}.{1}", basename, extension);
                        // A path without ':' is treated as relative, so folder out and file img_1
                        // become <current directory>\out\img_1 plus the extension.
                        string filenameWithFolder = Path.Combine(folder, filename);
                        if (!filenameWithFolder.Contains(":")) //Windows-specific check for absolute windows paths
                        {
                            filenameWithFolder = Path.Combine(Directory.GetCurrentDirectory(), filenameWithFolder);
                        }
                        ((RasterFeature)feat).SaveImage(filenameWithFolder, format, 4, null, noDataValue);
                    }

                    // Progress counts only cells that passed the inside filter and is reported
                    // before the increment, so the first such cell reports 0.
                    RaiseProgressMessage(Convert.ToDouble(cellCounter) / Convert.ToDouble(cellCount), "Exporting image");
                    cellCounter++;
                }
            }
            RaiseEventLogMessage(string.Format("Exported {0} images", count), EvviRex.Interfaces.EventLogLevel.Information);
        }
    }
}
