/*
 * Reads a BLN text file into point, line or polygon features, reprojects them, and adds those
 * touching the bounding box to the "all" cell. Each record is a header line whose first field is
 * the vertex count and whose optional second field is a name, followed by that many "lon,lat"
 * lines. The record's shape is chosen from its vertices, and after the whole file is read the
 * projection of the cell is checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Class to import features from the BLN format
    /// </summary>
    public class ImportBLN : GenericImporter
    {

        /// <summary>
        /// Constructs the step with full description and argument details.
        /// </summary>
        public ImportBLN() : base("Import features from the BLN format.",
            new int[] { 3 },
            SplitGridRequirement.None,
            ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.Filename, "filename", "Filename of the BLN file to load.");
            AddArgumentDefinition(StepArgumentType.BoundingBox, "lonmin;lonmax;latmin;latmax", "Bouding box to specify which region to read. Use * to load all data.");
            AddArgumentDefinition(StepArgumentType.Projection, "proj", "Projection of the data to load. Use NOREPROJ if the data is already in WGS84 geodetic coordinates.");
        }


        /// <summary>
        /// Actual processing of the file.
        /// </summary>
        /// <param name="cells">The grid cells that provides the file storage structure.</param>
        /// <param name="arguments">Arguments for this processing step.</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string inputFile = StripQuotes(arguments[0]);
            ParseBoundingBox(arguments[1]);
            // The projection is set up here, before any feature is read, because ReProjectFeature
            // in the loop depends on it.
            InitProjections(arguments[2]);
            GridCell gc = GridCell.FindLocation(cells, "all", false, false);

            // The cell may already hold features from earlier steps, so the count read is logged
            // as the difference from this starting size.
            int orignumfeat = gc.Features.Count;
            RaiseEventLogMessage(string.Format("Reading BLN file {0}", inputFile), EventLogLevel.elError);
            RaiseProgressMessage(0.0, "Reading BLN");

            using (StreamReader sr = new StreamReader(inputFile))
            {
                while (!sr.EndOfStream)
                {
                    string[] parse = sr.ReadLine().Split(',');
                    // The header's first field gives how many following lines belong to this
                    // record; the loop below reads exactly that many.
                    int numPoints = Convert.ToInt32(parse[0]);
                    List<Vector3d> points = new List<Vector3d>();
                    for (int i = 0; i < numPoints; i++)
                    {
                        string[] coords = sr.ReadLine().Split(',');
                        double lon = Converter.ToDouble(coords[0], 0.0);
                        double lat = Converter.ToDouble(coords[1], 0.0);
                        Vector3d p = new Vector3d(lon, lat, 0.0);
                        points.Add(p);
                    }
                    BaseFeature bf;
                    // One vertex gives a point; a record whose first and last vertices compare
                    // equal under Vector3d's == is a closed ring and becomes a polygon, and
                    // anything else becomes a line. For example "4,Lake" followed by four
                    // coordinates whose last repeats the first gives a polygon named "Lake".
                    if (numPoints == 1) { bf = new PointFeature(points[0]); }
                    else if (points[0] == points[points.Count - 1]) { bf = new PolygonFeature(points); }
                    else { bf = new LineFeature(points); }
                    bf.SetFileAttribute(inputFile);
                    if (parse.Length > 1)
                    {
                        bf.AddAttribute("name", parse[1]);
                    }
                    // Reprojection happens before the bounding-box test, so the box is compared
                    // with the reprojected coordinates.
                    ReProjectFeature(bf);

                    bool include = false;
                    if (applyBoundingBox)
                    {
                        // A feature is kept when any one of its vertices lies inside the box, so
                        // features crossing the edge are kept whole.
                        for (int i = 0; i < bf.NumberOfVertices(-1); i++)
                        {
                            if (boundingBox.IsInside(bf.GetVertex(i, -1)))
                            {
                                include = true;
                                break;
                            }
                        }

                    }
                    else
                    {
                        include = true;
                    }
                    if (include)
                    {
                        gc.Features.Add(bf);
                    }
                }
                sr.Close();
            }

            int currentnumfeat = gc.Features.Count;
            RaiseEventLogMessage(string.Format("Read {0} features from file", currentnumfeat - orignumfeat), EventLogLevel.elError);
            RaiseProgressMessage(1.0, "Reading BLN");
            CheckValidProjection(gc);

        }

       


    }
}
