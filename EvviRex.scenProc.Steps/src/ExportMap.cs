/*
 * Writes the polygon features of the first grid cell to a binary file, and other cells are
 * ignored. The layout is an Int32 polygon count, then for each polygon an Int32 vertex count
 * followed by X and Y as single-precision floats per vertex. BinaryWriter writes these values
 * little-endian.
 */
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps
{
    public class ExportMap : ProcStep
    {
        public ExportMap() :
            base("ExportMap", "Export map for workflow feeder form.", [1, 1], SplitGridRequirement.None, ProcStepStatus.Hidden, "None")
        {
            AddArgumentDefinition(StepArgumentType.FilenameWildcardMayNotExist, "filename", "Filename to write the map to.");
        }

        override public void Process(List<GridCell> cells, string[] arguments)
        {
            // FileMode.Create replaces any existing file at that path.
            BinaryWriter writer = new BinaryWriter(new FileStream(arguments[0], FileMode.Create));

            // Only cells[0] is read, whatever the number of cells.
            List<BaseFeature> polygonFeatures = cells[0].FilteredFeatures(new FilterEvaluator("FTYPE=POLYGON"));
            writer.Write(polygonFeatures.Count);
            foreach (BaseFeature feature in polygonFeatures)
            {
                int vertexCount = feature.NumberOfVertices();
                writer.Write(vertexCount);
                for (int i = 0; i < vertexCount; i++)
                {
                    Geometry.Vector3D vertex = feature.GetVertex(i);
                    // Coordinates are narrowed to float, losing precision beyond about seven
                    // significant digits, and Z is not written.
                    writer.Write(Convert.ToSingle(vertex.X));
                    writer.Write(Convert.ToSingle(vertex.Y));
                }
            }
            // Closing the writer also flushes and closes the FileStream under it.
            writer.Close();
        }
    }
}
