/*
 * Writes features that match a filter to BLN text files, one file for each cell with matches,
 * named <basename>_<cell index>.bln. Each feature becomes a header line with its vertex count,
 * followed by one x,y,z line per vertex. Process opens the blnWriter field for each file, and
 * WriteFeature and WriteVertex write through it, so they may run only while that file is open.
 */
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace EvviRex.scenProc.Steps
{
    public class ExportBLN : ProcStep
    {
        /// <summary>
        /// Stream of the file currently being written; Clean drops the reference after the step.
        /// </summary>
        private StreamWriter blnWriter;

        public ExportBLN() :
            base("Export features to the BLN format.",
            new[] { 2 }, SplitGridRequirement.None, ProcStepStatus.Normal, LicenseHelper.ProductFeatures.Free, "None")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to export.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Base filename of the file to export to.");
        }

        public override void Clean()
        {
            blnWriter = null;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            var filter = arguments[0];
            var blnBasename = arguments[1];

            RaiseEventLogMessage(string.Format("Writing BLN file {0}", blnBasename), EvviRex.Interfaces.EventLogLevel.Information);
            RaiseProgressMessage(0, "Exporting BLN");

            var filterEvaluator = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);

            int counter = 0;
            foreach(var cell in cells)
            {
                RaiseProgressMessage(System.Convert.ToDouble(cells.IndexOf(cell)) / System.Convert.ToDouble(cells.Count), "Exporting BLN");
                if (cell.Features.Count > 0)
                {
                    var feats = cell.FilteredFeatures(filterEvaluator);

                    if (feats.Count > 0)
                    {
                        // The index is the cell's position in the list, so cells without matches
                        // leave gaps such as out_0.bln and out_2.bln. A relative basename resolves
                        // against the current directory, and an existing file is overwritten.
                        string blnFilename = String.Format("{0}_{1}.bln", blnBasename, cells.IndexOf(cell));
                        blnWriter = new StreamWriter(blnFilename);

                        foreach (var feat in feats)
                        {
                            WriteFeature(feat);
                            counter++;
                        }
                        blnWriter.Close();
                    }
                }
            }
            RaiseEventLogMessage(string.Format("Written {0} features to file", counter), EvviRex.Interfaces.EventLogLevel.Information);
            RaiseProgressMessage(1, "Exporting BLN");
        }

        private void WriteFeature(BaseFeature feat)
        {
            if (feat is PointFeature)
            {
                blnWriter.WriteLine("1,0");
                WriteVertex(feat.GetVertex(0, -1));
            }
            else if (feat is LineFeature)
            {
                // A three-vertex line, for example, is written as the header 3,0 followed by three
                // vertex lines.
                int n = feat.NumberOfVertices(-1);
                blnWriter.WriteLine(n.ToString() + ",0");
                for (int j = 0; j < n; j++)
                {
                    WriteVertex(feat.GetVertex(j, -1));
                }
            }
            else //polygon
            {
                // The header gives n + 1, as n + 1 vertices follow: the extra vertex index closes
                // the ring back onto the first vertex.
                int n = feat.NumberOfVertices(-1);
                // A polygon stored with four vertices is written as 5,0 followed by vertices 0 to
                // 4. Any feature that is neither a point nor a line takes this branch.
                blnWriter.WriteLine((n + 1).ToString() + ",0");
                for (int j = 0; j < n + 1; j++)
                {
                    WriteVertex(feat.GetVertex(j, -1));
                }
            }
        }

        private void WriteVertex(Vector3d vertex)
        {
            // Invariant formatting keeps '.' as the decimal separator, which matters because ','
            // separates the fields.
            blnWriter.WriteLine("{0},{1},{2}", vertex.x.ToString(NumberFormatInfo.InvariantInfo), vertex.y.ToString(NumberFormatInfo.InvariantInfo), vertex.z.ToString(NumberFormatInfo.InvariantInfo));
        }
    }
}
