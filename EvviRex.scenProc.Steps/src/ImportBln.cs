/*
 * Reads a BLN text file made of records, each being a header line whose first comma field is a
 * node count and whose optional second field is a name, followed by that many "lon,lat" lines.
 * Every record becomes a point, a closed polygon or a line. The feature is tagged with the file
 * name, reprojected and, when a bounding box is given, kept only if one of its vertices lies
 * inside. Kept features go into the "all" cell, and the projection of that whole cell is checked
 * at the end.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.scenProc.Steps
{
    public class ImportBln : GenericImporter
    {
        public ImportBln() : base(
            "ImportBLN",
            "Import features from the BLN format.",
            new[] { 3 },
            SplitGridRequirement.None,
            ProcStepStatus.Normal)
        {
            AddArgumentDefinition(Arguments.StepArgumentType.Filename, "filename",
                "Filename of the BLN file to load.");
            AddArgumentDefinition(Arguments.StepArgumentType.BoundingBox, "lonmin;lonmax;latmin;latmax",
                "Bouding box to specify which region to read. Use * to load all data.");
            AddArgumentDefinition(Arguments.StepArgumentType.Projection, "proj",
                "Projection of the data to load. Use NOREPROJ if the data is already in WGS84 geodetic " +
                "coordinates.");
        }


        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filename = ProcStep.StripQuotes(arguments[0]);
            ParseBoundingBox(arguments[1]);
            InitProjections(arguments[2]);

            var outputCell = GridCell.FindLocation(cells, "all", false, false);
            // Counted before reading so the log reports only the features this call added to a
            // cell that may already hold others.
            var ninit = outputCell.Features.Count;

            RaiseEventLogMessage(String.Format("Reading BLN file {0}", filename), EventLogLevel.Information);
            RaiseProgressMessage(0.0, "Reading BLN");

            using (StreamReader reader = new StreamReader(filename))
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    // Example header "3,Road" gives 3 node lines to read and the name "Road". A
                    // header with no comma gives no name attribute.
                    var splits = line.Split(',');
               
                    var numNodes = Convert.ToInt32(splits[0]);

                    List<Vector3D> points = new List<Vector3D>();
                    for (int i = 0; i < numNodes; i++)
                    {
                        line = reader.ReadLine();
                        var node = line.Split(',');
                        // Only the first two fields are read as longitude and latitude. Any
                        // further fields are ignored, and Z is set to 0.
                        var lon = Converter.ToDouble(node[0], 0.0, true);
                        var lat = Converter.ToDouble(node[1], 0.0, true);
                        var point = new Vector3D(lon, lat, 0.0);
                        points.Add(point);
                    }

                    BaseFeature feature;
                    // One node gives a point. Otherwise, if the first and last nodes compare
                    // equal, the feature is a polygon, such as 5 nodes ending where they began.
                    // Any other record is a line.
                    if (numNodes == 1)
                        feature = new PointFeature(points[0]);
                    else if (points[0] == points[points.Count - 1])
                        feature = new PolygonFeature(points);
                    else
                        feature = new LineFeature(points);

                    feature.SetFileAttribute(filename);
                    if (splits.Length > 1)
                        feature.AddAttribute("name", splits[1]);
                    // Reprojection happens before the bounding box test, so the box is compared
                    // with the reprojected vertices.
                    ReProjectFeature(feature);

                    bool addPoint = false;
                    if (applyBoundingBox)
                    {
                        // A single vertex inside the box keeps the whole feature, so features
                        // crossing the border are kept uncut.
                        for (var i = 0; i < feature.NumberOfVertices(); i++)
                        {
                            if (boundingBox.IsInside(feature.GetVertex(i)))
                            {
                                addPoint = true;
                                break;
                            }
                        }
                    }
                    else
                        addPoint = true;

                    if (addPoint)
                        outputCell.Features.Add(feature);
                }
                reader.Close();
            }

            var nfinal = outputCell.Features.Count;
            RaiseEventLogMessage(String.Format("Read {0} features from file", nfinal - ninit), EventLogLevel.Information);
            RaiseProgressMessage(1.0, "Reading BLN");

            CheckValidProjection(outputCell);
        }
    }
}
