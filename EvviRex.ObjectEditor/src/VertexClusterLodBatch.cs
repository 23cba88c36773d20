/*
 * Batch step that builds a new LOD from the model's highest existing LOD by clustering vertices on
 * a grid, copying its settings into a new VertexClusterLODCreator on each call.
 */
using EvviRex.ObjectModel3D;
using System.ComponentModel;

namespace EvviRex.ObjectEditor
{
    public class VertexClusterLodBatch : BatchOperator
    {
        [Description("The LOD number of the new LOD being created"), DisplayName("Target LOD"), Browsable(true)]
        public int ToLOD { get; set; }

        [Description("The size of the grid used for clustering in meters (minimum value 0.001 m)"), DisplayName("Grid size"), Browsable(true)]
        public double GridSize { get; set; }

        [Description("Determines whether a fixed or floating cell is used, floating cells usually give better results"), DisplayName("Floating cell"), Browsable(true)]
        public bool FloatingCell { get; set; }

        public VertexClusterLodBatch() : base()
        {
            // Defaults: 1 m grid cells, floating cells, and output written as LOD 40.
            GridSize = 1.0;
            FloatingCell = true;
            ToLOD = 40;
        }

        public override string ToString()
        {
            return "Create LOD (vertex clustering)";
        }

        public void Register() { }

        public bool AllowMultipleInstances()
        {
            // Several instances may run in one batch, each writing its own ToLOD.
            return true;
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            VertexClusterLODCreator creator = new VertexClusterLODCreator();
            creator.GridSize = GridSize;
            creator.FloatingCell = FloatingCell;

            // The highest LOD at run time is the source, so a LOD with a higher number created by
            // an earlier step would feed this one.
            int highestLOD = obj.GetHighestLOD();
            creator.GetLOD(obj, highestLOD, ToLOD);
        }
    }
}
