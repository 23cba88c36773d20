/*
 * Imports raster images through GDAL as RasterFeature objects, accepting either one filename or a
 * wildcard pattern in the filename part. Process expands the pattern to a file list and tries to
 * load each file. Every file that loads is added to the cell found for the location "all", and a
 * warning is logged for each that does not. Finally the projection of that cell is checked.
 */
using System;
using System.Collections.Generic;

namespace EvviRex.scenProc
{
    public class ImportGDAL : GenericImporter
    {
        public override String Name()
        {
            return "IMPORTGDAL";
        }

        public override String SampleLine()
        {
            return ("IMPORTGDAL|filename");
        }

        public override string DescriptionText()
        {
            return "Import raster file through GDAL";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override string DepricatedReplacedBy()
        {
            return string.Empty;
        }

        public override void Clean()
        {
        }

        public override int MinimumAttributes()
        {
            return 1;
        }

        public override int MaximumAttributes()
        {
            return 1;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.None;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0: return AttributeType.FilenameWildcard;
                default: return AttributeType.None;
            }
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filename = StripQuotes(arguments[0]);
            string rawFilename = System.IO.Path.GetFileName(filename);

            // Check for wildcard
            var filenames = new List<String>();
            // Only the filename part is searched for *: for "C:\img\*.tif" the directory C:\img is
            // searched with the pattern *.tif, and a pattern matching nothing leaves the list
            // empty so zero features are read.
            if (rawFilename.Contains("*"))
            {
                String wildcardDirName = System.IO.Path.GetDirectoryName(filename);
                // A bare pattern such as "*.tif" has no directory part, so the current working
                // directory is searched.
                if (String.IsNullOrEmpty(wildcardDirName))
                    wildcardDirName = ".";
                foreach (var wildcardFilenames in System.IO.Directory.GetFiles(wildcardDirName, rawFilename))
                {
                    filenames.Add(wildcardFilenames);
                }
            }
            else
            {
                filenames.Add(filename);
            }

            // All imported rasters go into the one cell found by the location "all", whatever
            // their extent.
            GridCell cell = GridCell.FindLocation(cells, "all");

            RaiseEventLogMessage(String.Format("Reading GeoTiff file {0}", filename),
                EvviRex.Interfaces.EventLogLevel.Medium);
            RaiseProgressMessage(0.0, "Reading GeoTiff");

            int createdFeatures = 0;
            foreach (String file in filenames)
            {
                // Progress is the number of successfully read files over the total file count, so
                // files that fail to load do not advance it.
                RaiseProgressMessage((Convert.ToDouble(createdFeatures) / Convert.ToDouble(filenames.Count)), "Reading GeoTiff");
                var rasterFeature = new RasterFeature();
                // Files that SetRasterFile rejects are only warned about and skipped, and the
                // remaining files are still read.
                if (rasterFeature.SetRasterFile(file))
                {
                    rasterFeature.SetFileAttribute(file);
                    cell.Features.Add(rasterFeature);
                    createdFeatures++;
                }
                else
                {
                    RaiseEventLogMessage(String.Format("{0} is not a valid raster image. Make sure the image is geo-referenced in uses WGS84 geodetic coordinates", file),
                        EvviRex.Interfaces.EventLogLevel.Warn);
                }
            }

            RaiseEventLogMessage(String.Format("Read {0} features from file", createdFeatures),
                EvviRex.Interfaces.EventLogLevel.Medium);

            RaiseProgressMessage(1.0, "Reading GeoTiff");

            // Runs once after all files are added, on the cell that received them.
            CheckValidProjection(cell);
        }


    }
}
