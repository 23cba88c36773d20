using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Interfaces;
using EvviRex.scenProc.DataModel;


namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Processing step to implement the reading of INF files.
    /// </summary>
    public class ImportINF : GenericImporter
    {

        /// <summary>
        /// Constructs the step with full description and argument details.
        /// </summary>
        public ImportINF() : base("Import raster features from an resample INF file.",
            new int[] { 1 },
            SplitGridRequirement.None,
            ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.Filename, "filename", "INF filename to load.");
        }

        /// <summary>
        /// Actual processing of the file.
        /// </summary>
        /// <param name="cells">The grid cells that provides the file storage structure.</param>
        /// <param name="arguments">Arguments for this processing step.</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string inputFile = StripQuotes(arguments[0]);
            GridCell gc = GridCell.FindLocation(cells, "all", false, false);
            RaiseEventLogMessage(string.Format("Reading resample INF file {0}", inputFile), EventLogLevel.elError);
            RaiseProgressMessage(0.0, "Reading INF");
            // Reads the whole resample configuration up front; the GetNumSources count is used
            // only for scaling the progress value.
            ResampleConfiguration c = new ResampleConfiguration(inputFile);
            int numProcessed = 0;
            int numRead = 0;
            int maxSource = c.GetNumSources();
            foreach (ResampleSource source in c.GetSources())
            {
                RaiseProgressMessage(Convert.ToDouble(numProcessed) / Convert.ToDouble(maxSource), "Reading INF");
                numProcessed++;
                if (source.Type != "MultiSource") //multi source is handled via the names in the other sources
                {
                    string filename = source.GetFilename();
                    // A path with no colon has no drive letter, so it is treated as relative to
                    // the INF file's own directory.
                    if (!filename.Contains(":")) //Not an absolute directory, so insert the path of the INF file
                    {
                        string path = Path.GetDirectoryName(inputFile);
                        if (path != string.Empty)
                        {
                            // When the INF was given without a directory, the name is left
                            // relative to the current working directory.
                            filename = string.Format("{0}\\{1}", path, filename);
                        }
                    }
                    // Missing raster files are logged at info level and skipped, so the other
                    // sources still import.
                    if (File.Exists(filename))
                    {
                        RasterFeature rf = new RasterFeature();
                        if (!rf.SetRasterFile(filename))
                        {
                            RaiseEventLogMessage("Failed to load raster file " + filename, EventLogLevel.elError);
                            continue;
                        }
                        // Sources other than GeoTIFF carry no georeference, so the corners are
                        // built from the INF origin and pixel size.
                        if (source.Type != "GeoTIFF")
                        {
                            //- Calculate the correct UL and LR coordinates
                            LatLonPosition UL = new LatLonPosition();
                            UL.Latitude = source.Lat;
                            UL.Longitude = source.Lon;
                            LatLonPosition LR = new LatLonPosition();
                            // Latitude goes down and longitude goes up from the upper-left corner.
                            // With Lat 52, yDim 0.001 and Height 1000, LR.Latitude is 51.
                            LR.Latitude = source.Lat - source.yDim * rf.Height;
                            LR.Longitude = source.Lon + source.xDim * rf.Width;
                            rf.SetULLR(UL, LR);
                        }
                        rf.SetFileAttribute(filename);

                        gc.Features.Add(rf);
                        numRead++;
                    }
                    else
                    {
                        RaiseEventLogMessage("Failed to locate file " + filename, EventLogLevel.elInfo);
                    }
                }
            }

            RaiseEventLogMessage(string.Format("Read {0} features from file", numRead), EventLogLevel.elError);
            RaiseProgressMessage(1.0, "Reading INF");
        }

    }
}
