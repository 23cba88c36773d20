/*
 * Loads raster files through RasterFeature, one feature per file matching the filename argument,
 * into the grid cell found under "all". Files are loaded with the bounding box and projection
 * argument and reprojected unless the projection is NOREPROJ. When a category argument is given,
 * each loaded raster gets that attribute with the optional value. Files that fail to load are
 * logged as warnings with the loader's error text and skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Interfaces;
using EvviRex.scenProc.DataModel;


namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Processing step that makes it possible to read rasterdata that is supported by GDAL, for example GeoTiff.
    /// </summary>
    public class ImportGDAL : GenericImporter
    {

        /// <summary>
        /// Constructs the step with full description and argument details.
        /// </summary>
        public ImportGDAL() : base("Import raster features from the formats supported by GDAL, for example GeoTIFF.",
            new int[] { 3, 5 },
            SplitGridRequirement.None,
            ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.FilenameWildcardMayNotExist, "filename", "Filename of the raster data to load. Wildcards can be used to select multiple files.");
            AddArgumentDefinition(StepArgumentType.BoundingBox, "minx;maxx;miny;maxy", "Bouding box to specify which region to read. Use * to load all data.");
            AddArgumentDefinition(StepArgumentType.Projection, "proj", "Projection of the data to load. Use AUTODETECT to automatically detect the project of the data. Use NOREPROJ if the data is already in WGS84 geodetic coordinates.");
            AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;category", "Optional, name for the attribute to add to each read feature.");
            AddArgumentDefinition(StepArgumentType.String, "value", "Optional, value for the attribute to add to each feature.");
        }

        /// <summary>
        /// Actual processing of the file.
        /// </summary>
        /// <param name="cells">The grid cells that provides the file storage structure.</param>
        /// <param name="arguments">Arguments for this processing step.</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // The filename argument may hold wildcards, so it is expanded into a list of files
            // here.
            List<string> inputFiles = GenerateFilesList(arguments[0]);
            ParseBoundingBox(arguments[1]);
            string proj = arguments[2];
            bool addAtt = false;
            string attName = string.Empty;
            AttributeType attType = AttributeType.alptUnknown;
            string attValue = string.Empty;
            if (arguments.Length > 3)
            {
                // The category argument supplies both the attribute's name and its type; when no
                // value argument follows, the attribute is added with an empty string as its
                // value.
                attName = Attributes.GetCategoryName(arguments[3]);
                attType = Attributes.GetCategoryAttributeType(arguments[3]);
                addAtt = true;
            }
            if (arguments.Length > 4)
            {
                attValue = arguments[4];
            }
            GridCell gc = GridCell.FindLocation(cells, "all", false, false);
            RaiseEventLogMessage(string.Format("Reading file {0}", arguments[0]), EventLogLevel.elError);
            RaiseProgressMessage(0.0, "Importing GDAL");
            int numfeatures = 0;
            foreach (string inputFile in inputFiles)
            {
                // The fraction is files loaded so far over the total file count, so with 4 files
                // of which 2 have loaded it reports 0.5; files that fail to load do not advance
                // it.
                RaiseProgressMessage(Convert.ToDouble(numfeatures) / Convert.ToDouble(inputFiles.Count), "Reading GeoTiff");
                RasterFeature rf = new RasterFeature();
                // Loading may fail, and a failed file is reported below and adds no feature.
                if (rf.SetRasterFile(inputFile, applyBoundingBox, boundingBox, proj))
                {
                    // Only the file name, without its directory, is stored as the file attribute.
                    rf.SetFileAttribute(Path.GetFileName(inputFile));
                    if (addAtt)
                    {
                        rf.AddAttribute(attName, attValue, attType);
                    }
                    //Additional reprojection if needed:
                    if (proj != "NOREPROJ")
                    {
                        rf.ReprojectRaster(proj, applyBoundingBox, boundingBox);
                    }
                    gc.Features.Add(rf);
                    numfeatures++;
                }
                else
                {
                    RaiseEventLogMessage(string.Format("{0} is not a valid raster image: {1}", inputFile, rf.GdalLoadErrorMessage()), EventLogLevel.elWarning);
                }
            }
            RaiseEventLogMessage(string.Format("Read {0} features from file", numfeatures), EventLogLevel.elError);
            RaiseProgressMessage(1.0, "Importing GDAL");
            // Runs once after all files, over the whole cell including features that were already
            // there.
            CheckValidProjection(gc);

        }

    }
}
