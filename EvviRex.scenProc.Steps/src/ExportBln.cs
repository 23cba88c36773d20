/*
 * Writes the features that match a filter to BLN text files, one file per grid cell that has any
 * match, named basename_index.bln. Process opens a StreamWriter for each such cell and keeps it in
 * the blnWriter field. WriteFeature and WriteVertex write through that field, so they only work
 * while a file is open. Each feature becomes a header line "count,0" followed by one "X,Y,Z" line
 * per vertex.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System.Globalization;
using System.IO;


namespace EvviRex.scenProc.Steps
{
    public class ExportBln : ProcStep
    {
        private StreamWriter? blnWriter;

        public ExportBln() :
            base("ExportBLN", "Export features to the BLN format.", [2], SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to export.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Base filename of the file to export to.");
        }

        /// <summary>
        /// Only drops the reference. Process has already closed each writer it opened.
        /// </summary>
        public override void Clean()
        {
            blnWriter = null;
        }

        override public void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            string basename = arguments[1];

            RaiseEventLogMessage($"Writing BLN file {basename}", EventLogLevel.Information);
            RaiseProgressMessage(0.0, "Exporting BLN");


            FilterEvaluator fe = new FilterEvaluator(filter);

            int nfeatures = 0;
            foreach (GridCell cell in cells)
            {
                // The cell's list index drives both progress and the file name. Cells without
                // matching features produce no file, so names can skip numbers: if only cells 0
                // and 2 match, the files are basename_0.bln and basename_2.bln.
                RaiseProgressMessage((Convert.ToDouble(cells.IndexOf(cell)) / Convert.ToDouble(cells.Count)), "Exporting BLN");
                if (cell.Features.Count > 0)
                {
                    List<BaseFeature> features = cell.FilteredFeatures(fe);
                    if (features.Count > 0)
                    {
                        string fname = $"{basename}_{cells.IndexOf(cell)}.bln";
                        // This StreamWriter constructor overwrites any existing file of that name.
                        blnWriter = new StreamWriter(fname);
                        foreach (BaseFeature feat in features)
                        {
                            WriteFeature(feat);
                            nfeatures++;
                        }
                        blnWriter.Close();
                    }
                }
            }
            RaiseEventLogMessage($"Written {nfeatures} features to file", EventLogLevel.Information);
            RaiseProgressMessage(1, "Exporting BLN");
        }

        private void WriteFeature(BaseFeature feat)
        {
            // A point is written as a one-vertex record with the header "1,0".
            if (feat is PointFeature)
            {
                blnWriter!.WriteLine("1,0");
                WriteVertex(feat.GetVertex(0));
            }
            else if (feat is LineFeature)
            {
                int nv = feat.NumberOfVertices();
                blnWriter!.WriteLine(nv.ToString() + ",0");
                for (int i = 0; i < nv; i++)
                {
                    WriteVertex(feat.GetVertex(i));
                }
            }
            else
            {
                // Every feature that is not a point or a line takes this branch and is written as
                // a closed polygon ring.
                int nv = feat.NumberOfVertices();

                blnWriter!.WriteLine((nv + 1).ToString() + ",0");
                // Polygons repeat the first vertex at the end (index nv wraps round), so the ring
                // is closed and counted in the header.
                for (int i = 0; i < nv + 1; i++)
                {
                    WriteVertex(feat.GetVertex(i));
                }
            }
        }

        private void WriteVertex(Vector3D vertex)
        {
            // Invariant formatting keeps the decimal separator a dot, so it cannot clash with the
            // comma field separators.
            blnWriter!.WriteLine("{0},{1},{2}", vertex.X.ToString(NumberFormatInfo.InvariantInfo), vertex.Y.ToString(NumberFormatInfo.InvariantInfo), vertex.Z.ToString(NumberFormatInfo.InvariantInfo));
        }
    }
}
