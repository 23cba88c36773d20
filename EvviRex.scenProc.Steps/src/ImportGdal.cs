/*
 * Loads every file that matches the filename pattern as a raster feature, passing the bounding box
 * and projection to the raster loader. Each loaded raster can receive one extra attribute, is
 * reprojected unless the projection is NOREPROJ, and is added to the "all" cell. Files that fail
 * to load are logged as errors and skipped. The projection of the whole cell is checked once all
 * files are read.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.Texture.Object;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvviRex.scenProc.Steps
{
    public class ImportGdal : GenericImporter
    {
        public ImportGdal() : base(
            "ImportGDAL",
            "Import raster features from the formats supported by GDAL, for example GeoTIFF.",
            new[] { 3, 5},
            SplitGridRequirement.None,
            ProcStepStatus.Normal)
        {
            AddArgumentDefinition(Arguments.StepArgumentType.FilenameWildcardMayNotExist, "filename",
                "Filename of the raster data to load. Wildcards can be used to select multiple files.");
            AddArgumentDefinition(Arguments.StepArgumentType.BoundingBox, "minx;maxx;miny;maxy",
                "Bouding box to specify which region to read. Use * to load all data.");
            AddArgumentDefinition(Arguments.StepArgumentType.Projection, "proj",
                "Projection of the data to load. Use AUTODETECT to automatically detect the project of " +
                "the data. Use NOREPROJ if the data is already in WGS84 geodetic coordinates.");

            AddArgumentDefinition(Arguments.StepArgumentType.AttributeCategory, "type;category",
               "Optional, name for the attribute to add to each read feature.");

            AddArgumentDefinition(Arguments.StepArgumentType.String, "value",
                    "Optional, value for the attribute to add to each feature.");
        }


        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // The raw pattern is expanded here, and the list may be empty because the argument
            // type allows a name that matches no file.
            var files = GenerateFilesList(arguments[0]);
            ParseBoundingBox(arguments[1]);
            var projection = arguments[2];

            var setAttribute = false;
            var attrName = string.Empty;
            var attrType = AttributeType.String;
            var attrValue = String.Empty;

            // The attribute name and type both come from the "type;category" argument. If the
            // fifth argument is absent, the value stays the empty string.
            if (arguments.Length > 3)
            {
                attrName = Attributes.GetCategoryName(arguments[3]);
                attrType = Attributes.GetCategoryAttributeType(arguments[3]);
                setAttribute = true;
            }
            if (arguments.Length > 4)
            {
                attrValue = arguments[4];
            }


            var outputCell = GridCell.FindLocation(cells, "all", false, false);

            RaiseEventLogMessage(String.Format("Reading file {0}", arguments[0]), EventLogLevel.Information);
            RaiseProgressMessage(0.0, "Importing GDAL");

            var k = 0;
            foreach (var file in files)
            {
                // k only advances on a successful load, so progress is the share of files loaded
                // so far and does not move past a failed file.
                RaiseProgressMessage(Convert.ToDouble(k) / Convert.ToDouble(files.Count), "Reading GeoTiff");

                var feature = new RasterFeature();
                // The same bounding box and projection string, including AUTODETECT, are given to
                // both the load and the reprojection.
                if (feature.SetRasterFile(file, applyBoundingBox, boundingBox, projection))
                {
                    feature.SetFileAttribute(Path.GetFileName(file));
                    if (setAttribute)
                        feature.AddAttribute(attrName, attrValue, attrType, false);

                    if (projection != "NOREPROJ")
                        feature.ReprojectRaster(projection, applyBoundingBox, boundingBox);

                    outputCell.Features.Add(feature);
                    k++;
                }
                else
                {
                    RaiseEventLogMessage(String.Format("{0} is not a valid raster image: {1}", file, feature.GdalLoadErrorMessage()), EventLogLevel.Error);
                }
            }

            // k counts only the rasters actually added.
            RaiseEventLogMessage(String.Format("Read {0} features from file", k), EventLogLevel.Information);
            RaiseProgressMessage(1.0, "Importing GDAL");
            CheckValidProjection(outputCell);
        }

    }
}
