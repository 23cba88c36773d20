/*
 * Reads a resample INF configuration and turns each source that is not a MultiSource into a raster
 * feature in the "all" cell. A relative file name is resolved against the INF file's directory.
 * For sources other than GeoTIFF, the corner coordinates are set from the source's latitude,
 * longitude and cell sizes. Missing or unloadable files are logged and skipped, and the rest
 * continue.
 */
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.scenProc.Steps
{
    public class ImportInf : GenericImporter
    {
        public ImportInf() : base(
            "ImportINF",
            "Import raster features from an resample INF file.",
            new[] { 1 },
            SplitGridRequirement.None,
            ProcStepStatus.Normal            
            )
        {
            AddArgumentDefinition(Arguments.StepArgumentType.Filename, "filename", "INF filename to load.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            var infname = ProcStep.StripQuotes(arguments[0]);
            var outputCell = GridCell.FindLocation(cells, "all", false, false);

            RaiseEventLogMessage("Reading resample INF file " + infname, EventLogLevel.Information);
            RaiseProgressMessage(0.0, "Reading INF");

            var config = new ResampleConfiguration(infname);
            // k counts every source for progress, while j counts only rasters added to the cell.
            var k = 0;
            var j = 0;
            var n = config.GetNumSources();
            foreach (var source in config.GetSources())
            {
                RaiseProgressMessage(Convert.ToDouble(k) / Convert.ToDouble(n), "Reading INF");
                k++;
                // MultiSource entries still advance the progress counter but produce no feature.
                if (source.Type != "MultiSource")
                {
                    var fname = source.GetFilename();
                    // A name without ':' has no drive letter and is treated as relative to the INF
                    // file.
                    if (!fname.Contains(":"))
                    {
                        var path = Path.GetDirectoryName(infname);
                        // A bare INF file name yields an empty directory, and the source name is
                        // then left as it is.
                        if (path != string.Empty)
                            fname = path + '\\' + fname;
                    }

                    if (File.Exists(fname))
                    {
                        var raster = new RasterFeature();
                        // The raster is loaded without clipping or projection; a file that does
                        // not open is skipped.
                        if (!raster.SetRasterFile(fname, false, null, ""))
                        {
                            RaiseEventLogMessage("Failed to load raster file " + fname, EventLogLevel.Error);
                            continue;
                        }
                        if (source.Type != "GeoTIFF")
                        {
                            var ullg = new LatLonPosition { Latitude = source.Lat, Longitude = source.Lon };
                            // Worked case: Lat 50, Lon 5, yDim 0.001, xDim 0.002 and a raster 1000
                            // wide and 500 high give a lower right corner at latitude 49.5 and
                            // longitude 7.
                            var llrg = new LatLonPosition { Latitude = source.Lat - source.yDim * raster.Height, Longitude = source.Lon + source.xDim * raster.Width };
                            raster.SetUllr(ullg, llrg);
                        }
                        // The full resolved path is stored as the file attribute.
                        raster.SetFileAttribute(fname);
                        outputCell.Features.Add(raster);
                        j++;
                    }
                    else
                    {
                        RaiseEventLogMessage("Failed to locate file " + fname, EventLogLevel.Warning);
                    }
                }
            }
            RaiseEventLogMessage($"Read {j} features from file", EventLogLevel.Information);
            RaiseProgressMessage(1.0, "Reading INF");
        }


    }
}
