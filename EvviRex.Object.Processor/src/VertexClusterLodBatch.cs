/*
 * Batch step that adds a simplified LOD to a model by vertex clustering. Perform hands the grid
 * size and cell mode to VertexClusterLodCreator and builds the target LOD from the model's highest
 * existing LOD.
 */
using EvviRex.Object.DataModel;
using System;
using System.ComponentModel;

namespace EvviRex.Object.Processor
{
    [Serializable()]
    public class VertexClusterLodBatch : BatchOperator
    {
        [Description("The LOD number of the new LOD being created")]
        [DisplayName("Target LOD")]
        [Browsable(true)]
        public int ToLod { get; set; }

        [Description("The size of the grid used for clustering in meters (minimum value 0.001 m)")]
        [DisplayName("Grid size")]
        [Browsable(true)]
        public double GridSize { get; set; }

        [Description("Determines whether a fixed or floating cell is used, floating cells usually give better results")]
        [DisplayName("Floating cell")]
        [Browsable(true)]
        public bool FloatingCell { get; set; }

        public VertexClusterLodBatch()
            : base("Create LOD (vertex clustering)", true)
        {
            // Defaults: a 1 m grid, floating cells, and LOD 40 as the target.
            this.GridSize = 1.0;
            this.FloatingCell = true;
            this.ToLod = 40;
        }

        public override void Perform(ObjectModel objectModel, Scenery scenery)
        {
            VertexClusterLodCreator vcLodCreator = new VertexClusterLodCreator
            {
                GridSize = GridSize,
                FloatingCell = FloatingCell
            };
            // The source is whatever GetHighestLod(-1) returns, and the new geometry goes into the
            // LOD numbered ToLod.
            vcLodCreator.GetLod(objectModel, objectModel.GetHighestLod(-1), ToLod);
        }
    }
}
