/*
 * Builds one resample season BGL per grid cell. The cell's filtered polygons are rasterized into a
 * GeoTIFF mask for each season that has a definition. A resample.inf listing those images is
 * written in a per-cell temporary folder, and the external resample compiler turns it into a BGL
 * in the output folder. For each cell, Process opens the INF and writes its header, adds one image
 * and source section per season, writes the destination footer and closes it, compiles, optionally
 * copies the sources out, then deletes the folder. The helpers share the INF writer, build folder
 * and counters as fields, so they must run in that order, one cell at a time.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using Emgu.CV;

namespace EvviRex.scenProc.Steps
{
    public class ExportResampleSeasonBgl : ExportResampleStep
    {
        /// <summary>
        /// Ten arguments are declared, and allowing 9 or 10 makes the trailing options argument
        /// optional, which Process checks with arguments.Length &gt; 9.
        /// </summary>
        public ExportResampleSeasonBgl() : base("ExportResampleSeasonBGL", "Export vector features to resample season definition BGL file.", new int[] {9, 10})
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
            // _seasonCount is reset per run, not per cell, so image names keep counting across
            // cells: two cells with three seasons each give season_0..2, then season_3..5, each
            // set in its own folder.
            _seasonCount = 0;
            _infSourceCount = 1;
            string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON", string.Empty, string.Empty);
            // A season whose value is NONE gets no image and no INF source.
            _seasonDefinitions = new Dictionary<Season, string>
            {
                { Season.Spring, arguments[1] },
                { Season.Summer, arguments[2] },
                { Season.Fall, arguments[3] },
                { Season.Winter, arguments[4] },
                { Season.HardWinter, arguments[5] }
            };
            // NONE is kept as a marker meaning hard winter uses the normal features only; it is
            // tested again before building the evaluator and when filtering each cell.
            string hardWinterFilter = arguments[6];
            if (hardWinterFilter != "NONE")
            {
                hardWinterFilter = FilterEvaluator.LimitFilterToFeatureType(hardWinterFilter, "POLYGON", string.Empty, string.Empty);
            }
            string outputFolder = StripQuotes(arguments[7]);
            string outputBaseName = StripQuotes(arguments[8]);
            bool keepSourceFiles = false;
            if (arguments.Length > 9)
            {
                // Options are semicolon separated and compared exactly, so KEEPSRC must match
                // case; for example "x;KEEPSRC" enables it.
                string[] options = arguments[9].Split(';');
                foreach (string option in options)
                {
                    if (option == "KEEPSRC")
                    {
                        keepSourceFiles = true;
                    }
                }
            }

            // Without the resample executable nothing can be compiled, so the step stops before
            // creating any folder.
            if (!File.Exists(Object.Writer.ObjectWriterSettingsWrapper.resamplePath))
            {
                RaiseEventLogMessage("Resample path not specified, please set it in the options", EventLogLevel.Error);
                return;
            }

            RaiseEventLogMessage("Creating resample season BGL for features with filter " + filter, EventLogLevel.Information);
            RaiseProgressMessage(0.0, "Exporting season resample BGL");

            FilterEvaluator evaler = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);
            FilterEvaluator hwEvaler = null;
            if (hardWinterFilter != "NONE")
            {
                hwEvaler = new FilterEvaluator(hardWinterFilter, FilterEvaluator.FilterObjectType.Feature);
            }
            foreach (var cell in cells)
            {
                var feats = cell.FilteredFeatures(evaler);
                List<BaseFeature> hwFeats = null;
                if (hardWinterFilter != "NONE")
                {
                    hwFeats = cell.FilteredFeatures(hwEvaler);
                }

                // The cell's list position names its temporary folder and the output suffix:
                // basename out with three cells gives folders cell0..cell2 and outputs out_0,
                // out_1, out_2, while a single cell keeps the plain name.
                int idx = cells.IndexOf(cell);
                _buildFolder = CreateTempFolder(idx);
                string outputBase = outputBaseName;
                if (cells.Count > 1)
                {
                    outputBase += "_" + idx;
                }
                // The INF header needs the image count first to choose between a plain [Source]
                // and a MultiSource block; the count matches the GenerateSeasonImage calls below
                // because both skip NONE the same way.
                InitInf(CountSeasons());

                foreach (var def in _seasonDefinitions)
                {
                    if (def.Value != "NONE")
                    {
                        GenerateSeasonImage(def.Key, def.Value, cell, feats, hwFeats);
                    }
                }

                // The INF must be closed before the compiler reads it, and the sources must be
                // copied before the folder is deleted.
                WriteInfFooterAndClose(outputFolder, outputBase);
                CompileBgl(_buildFolder);
                if (keepSourceFiles)
                {
                    CopySourceFiles(idx, outputFolder);
                }

                RemoveTempFolder(idx);
            }
        }
        private int CountSeasons()
        {
            int result = 0;
            foreach (var def in _seasonDefinitions)
            {
                if (def.Value != "NONE")
                {
                    result++;
                }
            }
            return result;
        }

        private void GenerateSeasonImage(Season season, string def, GridCell cell, List<BaseFeature> feats, List<BaseFeature> hwFeats)
        {
            if (def != "NONE")
            {
                string file = Path.Combine(_buildFolder, $"season_{_seasonCount}.tif");
                var bbox = cell.GetBoundingBox();
                // Pixel size scales with the bounding box: an X size of 3.75 or a Y size of
                // 360/128 = 2.8125 maps to 2048 pixels, so a 1 by 1 box gives 2048/3.75 ≈ 546 by
                // 2048/2.8125 ≈ 728 pixels after Convert.ToInt32 rounding.
                int width = Convert.ToInt32(2048 * bbox.Size.X / 3.75);
                int height = Convert.ToInt32(2048 * bbox.Size.Y / (360.0 / 128));

                Image<Gray, Byte> image;
                // With a hard winter filter, the hard winter image draws the normal features with
                // the winter value 0 and the hard winter features with 1; otherwise all features
                // get the season's own value and no second set is passed.
                if (season == Season.HardWinter && hwFeats != null)
                {
                    image = FeatureMasker.GetMaskImage(feats, width, height, bbox, GetSeasonColor(Season.Winter), 255, hwFeats, GetSeasonColor(season));
                }
                else
                {
                    image = FeatureMasker.GetMaskImage(feats, width, height, bbox, GetSeasonColor(season), 255, null, 255);
                }

                var r = new GdalRaster([image]);
                r.SetUllr(bbox);
                r.SaveImage(file, "GTiff", bbox, 1);
                WriteInfSource(file, def);
                _seasonCount++;
            }
        }
        /// <summary>
        /// Gives the pixel value drawn for each season; these differ from the INF's NullValue of
        /// 255, and an unlisted season throws InvalidDataException.
        /// </summary>
        private static int GetSeasonColor(Season season)
        {
            switch (season)
            {
                case Season.Winter: return 0;
                case Season.HardWinter: return 1;
                case Season.Spring: return 2;
                case Season.Summer: return 3;
                case Season.Fall: return 4;
            }

            throw new InvalidDataException("Unexpected season " + season);
        }

        /// <summary>
        /// Appends the source section for one saved image: plain [Source] when there is a single
        /// image, otherwise [Source1], [Source2] and so on under the MultiSource header. SourceDir
        /// is the current directory because the image sits in the build folder beside the INF,
        /// where the compiler runs.
        /// </summary>
        private void WriteInfSource(string filename, string seasonDef)
        {
            // simple inf can write no source spec
            if (_isSingleSource)
            {
                _infWriter.WriteLine("[Source]");
            }
            else
            {
                _infWriter.WriteLine("[Source" + _infSourceCount + "]");
            }
            _infWriter.WriteLine("Type                = GeoTIFF");
            _infWriter.WriteLine("SourceDir           = \".\"");
            _infWriter.WriteLine("SourceFile          = \"" + Path.GetFileName(filename) + "\"");
            _infWriter.WriteLine("Layer               = Season");
            _infWriter.WriteLine("Variation           = " + SeasonDefinition.GetVariation(seasonDef));
            _infWriter.WriteLine("NullValue           = 255");

            _infSourceCount++;
        }

        /// <summary>
        /// Opens resample.inf in the build folder and restarts source numbering at 1; the writer
        /// stays in _infWriter until CloseInf.
        /// </summary>
        private void InitInf(int numImages)
        {
            string infFilename = Path.Combine(_buildFolder, "resample.inf");
            _infWriter = new StreamWriter(infFilename);
            _infSourceCount = 1;
            WriteInfHeader(numImages);
        }

        /// <summary>
        /// Writes the MultiSource block only for more than one image; with one or zero images,
        /// _isSingleSource stays true and any source uses the plain [Source] header.
        /// </summary>
        private void WriteInfHeader(int numImages)
        {
            _isSingleSource = true;
            if (numImages > 1)
            {
                _isSingleSource = false;
                _infWriter.WriteLine("[Source]");
                _infWriter.WriteLine("Type = MultiSource");
                _infWriter.WriteLine("NumberOfSources = " + numImages);
            }
        }

        private void WriteInfFooterAndClose(string outputFolder, string outputBaseName)
        {
            WriteInfFooter(outputFolder, outputBaseName);
            CloseInf();
        }

        private void CloseInf()
        {
            _infWriter.Close();
        }

        private void WriteInfFooter(string sceneryFolder, string baseName)
        {
            // A folder without a colon is treated as relative and joined to the current directory,
            // for example Output becomes the current directory plus Output. This keeps DestDir
            // independent of the compiler's working directory, which is the build folder.
            if (!sceneryFolder.Contains(":"))
            {
                sceneryFolder = Path.Combine(Directory.GetCurrentDirectory(), sceneryFolder);
            }

            _infWriter.WriteLine("[Destination]");
            _infWriter.WriteLine("DestDir             = \"" + sceneryFolder + "\"");
            _infWriter.WriteLine("DestBaseFileName    = \"" + baseName + "\"");
            _infWriter.WriteLine("DestFileType        = BGL");
            _infWriter.WriteLine("LOD                 = Auto");
        }

        /// <summary>
        /// Valid only between InitInf and CloseInf for the current cell.
        /// </summary>
        private StreamWriter _infWriter;
        private string _buildFolder;
        private Dictionary<Season, string> _seasonDefinitions;
        private int _seasonCount;
        private int _infSourceCount;
        /// <summary>
        /// Set by WriteInfHeader and read by WriteInfSource to pick the section header form.
        /// </summary>
        private bool _isSingleSource;
    }
}
