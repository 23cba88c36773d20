using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;

namespace EvviRex.scenProc
{
	/// <summary>
	/// Reads BLN records as a header "count[,name]" followed by count lines "x,y[,...]"; any z
	/// value is ignored.
	/// </summary>
	public class ImportBLN : GenericImporter
	{
        public override string Name() { return "IMPORTBLN"; }
        public override string SampleLine() { return "IMPORTBLN|filename|lonmin;lonmax;latmin;latmax|proj"; }
        public override string DescriptionText() { return @"Import the given BLN file. The second argument
specifies the bounding box to clip the features, or
specify * for all features. The projection of the
file is specified by the last argument."; }
        public override ProcStepStatus Status() { return ProcStepStatus.Normal; }
        public override string DepricatedReplacedBy() { return string.Empty; }

        public override void Clean()
        {
        }
	
		public override int  MinimumAttributes() {return 3;}
		public override int  MaximumAttributes() {return 3;}
		
		public override SplitGridRequirement GetSplitGridRequirement() {return SplitGridRequirement.None;}
		
		public override AttributeType GetAttributeType(int attributeNum) 
		{
			switch (attributeNum) 
			{
			case 0 : return AttributeType.Filename;
            case 1: return AttributeType.BoundingBox;
            case 2: return AttributeType.Projection;
			}
			return AttributeType.None;
		}
		
		public override void Process(List<GridCell> cells, string[] arguments) 
		{
			// Fetch the filename.
            string filename = StripQuotes(arguments[0]);

            // Fetch bounding box
            ParseBoundingBox(arguments[1]);

            // Parse the projection name
            InitProjections(arguments[2]);

            // Always put the features in the CellGridding "all" cell
            GridCell cell = GridCell.FindLocation(cells, "all");

            // Count the initial number of features in that cell
            int numFeaturesBefore = cell.Features.Count;

            // Read the BLN file
            RaiseEventLogMessage(string.Format("Reading BLN file {0}", filename), EventLogLevel.Info);
            RaiseProgressMessage(0.0, "Reading BLN");

            // Read the file and convert the lines to features
            using (StreamReader reader = new StreamReader(filename))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    string[] elements = line.Split(',');
                    
                    // A header that is not an integer throws, and a file that ends before all
                    // vertices are read fails when it parses a null line.
                    int numVertex = Convert.ToInt32(elements[0]);

                    // Read all the points
                    List<Vector3d> vertices = new List<Vector3d>();
                    for (int j = 0; j < numVertex; j++)
                    {
                        line = reader.ReadLine();
                        string[] vertexElements = line.Split(',');

                        double lon = Converter.ToDouble(vertexElements[0]);
                        double lat = Converter.ToDouble(vertexElements[1]);

                        Vector3d vertex = new Vector3d(lon, lat, 0.0);
                        vertices.Add(vertex);
                    }

                    // Check if the feature is a point, or a line, or a polygon
                    BaseFeature feat;
                    // A count of 0 goes to the else branch, where vertices[0] is out of range.
                    if (numVertex == 1)
                    {
                        feat = new PointFeature();
                        feat.AddVertex(vertices[0]);
                    }
                    else
                    {
                        // When the first and last vertices are equal the record is a polygon,
                        // otherwise a line, so a line that returns to its start becomes a polygon.
                        if (vertices[0] == vertices[vertices.Count - 1])
                        {
                            feat = new PolygonFeature();
                        }
                        else
                        {
                            feat = new LineFeature();
                        }

                        // Now add all the vertices
                        foreach (Vector3d v in vertices)
                        {
                            feat.AddVertex(v);
                        }
                    }

                    // Set the file attribute to the current file
                    feat.SetFileAttribute(filename);

                    // Set the name from the columns if it is present
                    if (elements.Length > 1)
                    {
                        // The text after the first comma in the header becomes the "name"
                        // attribute, with any quotes kept as they are.
                        feat.AddAttribute("name", elements[1]);
                    }

                    // Check reprojections
                    ReProjectFeature(feat);

                    // Check if the feature falls within the given bounding box

                    bool inBoundingBox = false;

                    if (applyBoundingBox)
                    {
                        // A feature is kept if any one of its vertices lies inside the box; it is
                        // not cut to the box.
                        for (int j = 0; j < feat.NumberOfVertices(); j++)
                        {
                            if (boundingBox.IsInside(feat.GetVertex(j)))
                            {
                                inBoundingBox = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        inBoundingBox = true;
                    }

                    if (inBoundingBox)
                    {
                        // Feature has passed the bounding box, add it to the final feature list
                        cell.Features.Add(feat);
                    }
                }

                reader.Close();
            }

            RaiseEventLogMessage(string.Format("Read {0} features from file", cell.Features.Count - numFeaturesBefore), EventLogLevel.Info);
            RaiseProgressMessage(1.0, "Reading BLN");

            // Check if the projection is valid
            CheckValidProjection(cell);
        }
	}
}
