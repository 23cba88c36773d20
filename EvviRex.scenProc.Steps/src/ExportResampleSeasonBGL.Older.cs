/*
 * Builds a season-resample BGL per grid cell from polygon features. For each cell, every season
 * whose definition is not "NONE" gets one grayscale GeoTIFF mask, with a pixel value per season.
 * Each image is listed as a source in a resample.inf file, and the file's destination section
 * names the output folder and base name. The INF writer, build folder, source counter and
 * single-source flag are fields shared by the helper methods. The calls must run in this order:
 * InitINF, one GenerateSeasonImage per season, WriteINFFooterAndClose, then CompileBGL. The temp
 * folder is removed after each cell.
 */
using System;
using System.IO;
using System.Collections.Generic;
using EvviRex.ObjectConverter;
using EvviRex.ObjectWriter;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using EvviRex.ObjectModel3D;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.LicenseHelper;
using Emgu.CV;
using Emgu.CV.Structure;
using System.Diagnostics;

namespace EvviRex.scenProc.Steps
{
    public class ExportResampleSeasonBGL : ExportResampleStep
    {
        /// <summary>
        /// Declaration order is not the pixel value; GetSeasonColor maps each season to the value
        /// written into the mask.
        /// </summary>
        public enum eSeason { Spring, Summer, Fall, Winter, HardWinter };

        /// <summary>
        /// These fields carry per-cell state between helpers. InfWriter and BuildFolder are
        /// replaced for each cell. IsSingleSource is set by WriteINFHeader and read by
        /// WriteINFSource.
        /// </summary>
        StreamWriter InfWriter;
        string BuildFolder;
        Dictionary<eSeason, string> SeasonDefinitions;
        int SeasonCount;
        int InfSourceCount;
        bool IsSingleSource;

        /// <summary>
        /// Argument order fixes the indexes Process reads: filter 0, the five seasons 1 to 5,
        /// hwFilter 6, folder 7, basename 8, options 9.
        /// </summary>
        public ExportResampleSeasonBGL() :
            base("Export vector features to resample season definition BGL file.", new int[] { 9, 10 }, ProductFeatures.BGL | ProductFeatures.TerrainOps)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "The filter to select the polygons to use for the seasonal area.");
            AddArgumentDefinition(StepArgumentType.SeasonDefinitionOrNone, "spring", "Season definition for spring.");
            AddArgumentDefinition(StepArgumentType.SeasonDefinitionOrNone, "summer", "Season definition for summer.");
            AddArgumentDefinition(StepArgumentType.SeasonDefinitionOrNone, "fall", "Season definition for fall.");
            AddArgumentDefinition(StepArgumentType.SeasonDefinitionOrNone, "winter", "Season definition for winter.");
            AddArgumentDefinition(StepArgumentType.SeasonDefinitionOrNone, "hardwinter", "Season definition for hard winter.");
            AddArgumentDefinition(StepArgumentType.FilterOrNone, "hwFilter", "Filter for hard winter features. When NONE the normal filter will be used for hard winter.");
            AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to save the BGL files to.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Basename of the output BGL files.");
            AddArgumentDefinition(StepArgumentType.String, "options", "Optional, options. KEEPSRC to keep the source files in the output folder.");            
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // SeasonCount is reset only here, so season image numbers keep rising across cells.
            // InfSourceCount, in contrast, restarts at 1 for every cell.
            SeasonCount = 0;
            InfSourceCount = 1;

            // set arguments
            var filterArg = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON");
            
            SeasonDefinitions = new Dictionary<eSeason, string>();
            SeasonDefinitions.Add(eSeason.Spring, arguments[1]);
            SeasonDefinitions.Add(eSeason.Summer, arguments[2]);
            SeasonDefinitions.Add(eSeason.Fall, arguments[3]);
            SeasonDefinitions.Add(eSeason.Winter, arguments[4]);
            SeasonDefinitions.Add(eSeason.HardWinter, arguments[5]);
            string hwFilterArg = arguments[6];
            // The raw "NONE" string is kept as a sentinel, because the later checks that decide
            // whether a hard-winter filter exists compare against it.
            if (hwFilterArg != "NONE")
            {
                hwFilterArg = FilterEvaluator.LimitFilterToFeatureType(hwFilterArg, "POLYGON");
            }
            string outputFolder = StripQuotes(arguments[7]);
            string outputBaseName = StripQuotes(arguments[8]);
            bool keepOutputFiles = false;

            // Options are optional. They are split on ';', and only an exact "KEEPSRC" entry has
            // an effect: "KEEPSRC;X" sets keepOutputFiles, while "keepsrc" does not.
            if (arguments.Length > 9)
            {
                string[] debugOptionList = arguments[9].Split(';');
                foreach (string debugOption in debugOptionList)
                {
                    if (debugOption == "KEEPSRC") keepOutputFiles = true;
                }
            }

            var settings = new ObjectWriterSettingsWrapper();
            string resamplePath = settings.resamplePath;

            // Checks that the resample tool exists before any cell is touched; without it nothing
            // is written.
            if (!File.Exists(resamplePath))
            {
                RaiseEventLogMessage("Resample path not specified, please set it in the options", EventLogLevel.Error);
                return;
            }

            RaiseEventLogMessage(String.Format("Creating resample season BGL for features with filter {0}", filterArg), EventLogLevel.Debug);
            RaiseProgressMessage(0.0, "Exporting season resample BGL");

            FilterEvaluator filter = new FilterEvaluator(filterArg, FilterEvaluator.FilterObjectType.Feature);
            FilterEvaluator hwFilter = null;
            if (hwFilterArg != "NONE")
            {
                hwFilter = new FilterEvaluator(hwFilterArg, FilterEvaluator.FilterObjectType.Feature);
            }

            foreach (GridCell cell in cells)
            {
                List<BaseFeature> feats = cell.FilteredFeatures(filter);
                List<BaseFeature> hwFeats = null;
                if (hwFilterArg != "NONE") hwFeats = cell.FilteredFeatures(hwFilter);

                // IndexOf returns the first position of the cell, so the same cell object listed
                // twice would reuse one index and one output name.
                int cellIndex = cells.IndexOf(cell);
                BuildFolder = CreateTempFolder(cellIndex);

                string cellOutputBaseName = outputBaseName;
                // The index suffix is added only when more than one cell is processed; for
                // example, basename "area" for cell 2 of 3 becomes "area_2".
                if (cells.Count > 1) cellOutputBaseName += "_" + cellIndex.ToString();

                InfSourceCount = 1;
                // The count of non-NONE seasons decides the header form: with more than one image
                // a MultiSource header is written. With zero seasons the INF holds only the
                // destination section.
                InitINF(CountSeasons());
                foreach (var sd in SeasonDefinitions)
                {
                    if (sd.Value != "NONE")
                    {
                        GenerateSeasonImage(sd.Key, sd.Value, cell, feats, hwFeats);
                    }
                }
                // Closing the writer completes resample.inf on disk before the compile step reads
                // it from the build folder.
                WriteINFFooterAndClose(outputFolder, cellOutputBaseName);
                CompileBGL(BuildFolder);
                if (keepOutputFiles) CopySourceFiles(cellIndex, outputFolder);
                RemoveTempFolder(cellIndex);
            }
        }

        private int CountSeasons()
        {
            int seasons = 0;
            foreach (var sd in SeasonDefinitions)
            {
                if (sd.Value != "NONE") seasons++;
            }
            return seasons;
        }

        /// <summary>
        /// The caller already skips "NONE", so the check here only repeats that guard.
        /// </summary>
        private void GenerateSeasonImage(eSeason season, string def, GridCell cell, List<BaseFeature> feats, List<BaseFeature> hwFeats)
        {
            if (def != "NONE")
            {
                string imageFound = Path.Combine(BuildFolder, String.Format("season_{0}.tif", SeasonCount));
                BoundingBox bbox = cell.GetBoundingBox();
                // Pixel size scales with the cell's bounding box. For example, a box 0.5 by 0.375
                // gives width 2048*0.5/3.75 = 273.07, rounded to 273, and height 2048*0.375/2.8125
                // = 273.07, also 273.
                int width = Convert.ToInt32(2048.0 * bbox.Size.x / 3.75);
                int height = Convert.ToInt32(2048.0 * bbox.Size.y / 2.8125);
                Image<Gray, byte> img;
                // With a separate hard-winter filter, the normal features are drawn with the
                // winter value and the hard-winter features with the hard-winter value. Without
                // one, hard winter falls to the else branch and uses the normal features with
                // value 1.
                if (season == eSeason.HardWinter && hwFeats != null)
                {
                    img = FeatureMasker.GetMaskImage(feats, width, height, bbox, GetSeasonColor(eSeason.Winter), 255, hwFeats, GetSeasonColor(season));
                }
                else
                {
                    // The 255 passed here is the same value the INF declares as NullValue for
                    // every source.
                    img = FeatureMasker.GetMaskImage(feats, width, height, bbox, GetSeasonColor(season), 255, null, 255);
                }
                GDALRaster raster = new GDALRaster(new Image<Gray, byte>[] { img });
                raster.SetULLR(bbox);
                raster.SaveImage(imageFound, "GTiff", bbox, 1, (Image<Gray, byte>)null, -9999.0f);

                // The INF source entry is written right after its image, so source numbers follow
                // the order the images are generated.
                WriteINFSource(imageFound, def);
                SeasonCount++;
            }
        }

        /// <summary>
        /// Returns 0 to 4. Any season outside the five enum cases throws rather than producing an
        /// unlisted pixel value.
        /// </summary>
        private int GetSeasonColor(eSeason season)
        {
            switch (season)
            {
                case eSeason.Winter:
                    return 0;
                case eSeason.HardWinter:
                    return 1;
                case eSeason.Spring:
                    return 2;
                case eSeason.Summer:
                    return 3;
                case eSeason.Fall:
                    return 4;
            }
            throw new Exception("Unexpected season " + season.ToString());
        }

        /// <summary>
        /// Uses a plain "[Source]" section when the cell has a single image; otherwise sections are
        /// numbered from InfSourceCount. For example, three seasons give [Source1], [Source2] and
        /// [Source3].
        /// </summary>
        private void WriteINFSource(string filename, string seasonDef)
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
            InfWriter.WriteLine("Layer               = Season");
            // The Variation value is derived from the season definition string by
            // SeasonDefinition.GetVariation.
            InfWriter.WriteLine("Variation           = " + SeasonDefinition.GetVariation(seasonDef));
            InfWriter.WriteLine("NullValue           = 255");
            InfSourceCount++;
        }

        private void InitINF(int numImages)
        {
            var infPath = Path.Combine(BuildFolder, "resample.inf");
            InfWriter = new StreamWriter(infPath);
            WriteINFHeader(numImages);
        }

        /// <summary>
        /// For zero or one image no header is written, and IsSingleSource stays true so
        /// WriteINFSource emits the unnumbered section form.
        /// </summary>
        private void WriteINFHeader(int numImages)
        {
            IsSingleSource = true;
            if (numImages > 1)
            {
                IsSingleSource = false;
                InfWriter.WriteLine("[Source]");
                InfWriter.WriteLine("Type = MultiSource");
                InfWriter.WriteLine("NumberOfSources = " + numImages.ToString());
            }
        }

        private void WriteINFFooterAndClose(string outputFolder, string outputBaseName)
        {
            WriteINFFooter(outputFolder, outputBaseName);
            CloseINF();
        }

        /// <summary>
        /// Close flushes buffered lines to disk; without it the INF could be incomplete when the
        /// compiler reads it.
        /// </summary>
        public void CloseINF()
        {
            InfWriter.Close();
        }

        private void WriteINFFooter(string sceneryFolder, string baseName)
        {
            InfWriter.WriteLine("[Destination]");
            // A relative output folder is resolved against the current working directory; an
            // absolute one is used as is.
            InfWriter.WriteLine("DestDir             = \"" + Path.Combine(Directory.GetCurrentDirectory(), sceneryFolder) + "\"");
            InfWriter.WriteLine("DestBaseFileName    = \"" + baseName + "\"");
            InfWriter.WriteLine("DestFileType        = BGL");
            InfWriter.WriteLine("LOD                 = Auto");
        }
    }
}
