/*
 * Writes the features that pass a filter to BLN text files, one file for each grid cell that has
 * at least one match, named from the base name and the cell's index. Process opens a writer for
 * the cell in the blnWriter field, and WriteFeature and WriteVertex write through that field, so
 * they only work between its opening and closing; Clean drops the reference. Each feature is
 * written as a header line holding its vertex count, followed by one x,y,z line per vertex.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
    /// <summary>
    /// This procedure exports the features that match the filter to BLN files, one file per grid cell
    /// </summary>
	public class ExportBLN : ProcStep
	{
        /// <summary>
        /// Shared by Process, WriteFeature and WriteVertex; it holds the open file of the cell
        /// being written and is replaced for each cell.
        /// </summary>
        StreamWriter blnWriter;

        public override string Name() { return "EXPORTBLN"; }
        public override string SampleLine() { return "EXPORTBLN|filter|filename"; }
        public override string DescriptionText() { return @"Export the features that match the given filter to
a BLN file with the given base filename."; }
        public override ProcStepStatus Status() { return ProcStepStatus.Normal; }
        public override string DepricatedReplacedBy() { return string.Empty; }

        public override void Clean()
        {
            blnWriter = null;
        }
	
		public override int  MinimumAttributes() {return 2;}
		public override int  MaximumAttributes() {return 2;}
		
		public override SplitGridRequirement GetSplitGridRequirement() {return SplitGridRequirement.None;}
		
		public override AttributeType GetAttributeType(int attributeNum) 
		{
			switch (attributeNum) 
			{
			case 0 : return AttributeType.Filter;
            case 1 : return AttributeType.BaseFilename;
			}
			return AttributeType.None;
		}
		
		public override void Process(List<GridCell> cells, string[] arguments) 
		{
			// Fetch the filter.
            string filter = arguments[0];
            string filename = arguments[1];

            RaiseEventLogMessage(string.Format("Writing BLN file {0}", filename), EventLogLevel.Info);
            RaiseProgressMessage(0.0, "Exporting BLN");

            int numFeatures = 0;

            foreach (GridCell cell in cells)
            {
                // Progress is the cell's index over the cell count, so it runs from 0 up to
                // (n-1)/n and reaches 1.0 only with the final message.
                RaiseProgressMessage(Convert.ToDouble(cells.IndexOf(cell)) / Convert.ToDouble(cells.Count), "Exporting BLN");

                // Cells with no features, or with no match, create no file, so the numbered files
                // can have gaps.
                if (cell.Features.Count > 0)
                {
                    List<BaseFeature> features = cell.FilteredFeatures(filter);

                    if (features.Count > 0)
                    {
                        // With base name "roads" the fifth cell writes roads_4.bln.
                        string blnName = string.Format("{0}_{1}.bln", filename, cells.IndexOf(cell));

                        blnWriter = new StreamWriter(blnName);

                        foreach (BaseFeature feat in features)
                        {                        
                            WriteFeature(feat);

                            numFeatures++;
                        }

                        // The file is closed before the next cell assigns a new writer to the
                        // field.
                        blnWriter.Close();
                    }
                }
            }

            RaiseEventLogMessage(string.Format("Written {0} features to file", numFeatures), EventLogLevel.Info);
            RaiseProgressMessage(1.0, "Exporting BLN");
        }

        private void WriteFeature(BaseFeature feat)
        {
            // A point gets the header "1,0" and one vertex line; a line writes every vertex as it
            // is, with no closing repeat, so ImportBLN reads it back as a line unless its ends
            // coincide.
            if (feat is PointFeature)
            {
                blnWriter.WriteLine("1,0");
                WriteVertex(feat.GetVertex(0));
            }
            else if (feat is LineFeature)
            {
                int vertexCount = feat.NumberOfVertices();
                blnWriter.WriteLine(vertexCount + ",0");

                for (int i = 0; i < vertexCount; i++)
                {
                    WriteVertex(feat.GetVertex(i));
                }
            }
            else
            {
                int vertexCount = feat.NumberOfVertices();
                // The header gives the polygon's vertex count plus one, as the loop writes count+1
                // vertices and repeats the first one at the end to close the ring; ImportBLN sees
                // a closed ring as a polygon.
                blnWriter.WriteLine((vertexCount + 1) + ",0");

                for (int i = 0; i < vertexCount + 1; i++)
                {
                    // For a square with vertices A, B, C, D the header is "5,0" and the vertex
                    // lines are A, B, C, D, A.
                    WriteVertex(feat.GetVertex(i < vertexCount ? i : 0));
                }
            }
        }

        private void WriteVertex(Vector3d vertex)
        {
            // Invariant formatting keeps the decimal point a dot in any locale, so commas only
            // separate fields; 5.25 is never written as 5,25.
            blnWriter.WriteLine("{0},{1},{2}",
                vertex.x.ToString(NumberFormatInfo.InvariantInfo),
                vertex.y.ToString(NumberFormatInfo.InvariantInfo),
                vertex.z.ToString(NumberFormatInfo.InvariantInfo));
        }
	}
}
