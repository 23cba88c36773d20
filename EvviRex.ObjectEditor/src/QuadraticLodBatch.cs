/*
 * Batch step that builds a new LOD from the model's highest existing LOD by quadratic error
 * simplification, copying its settings into a new QuadraticLODCreator on each call.
 */
using EvviRex.ObjectModel3D;
using System.ComponentModel;

namespace EvviRex.ObjectEditor
{
    public class QuadraticLodBatch : BatchOperator
    {
        [Description("The LOD number of the new LOD being created"), DisplayName("Target LOD"), Browsable(true)]
        public int ToLOD { get; set; }

        [Description("The target amount of triangles (as percentage)"), DisplayName("Triangle target"), Browsable(true)]
        public int TriangleTarget { get; set; }

        [Description("Give a big weight to vertices that are on or below ground level to clamp them to the ground"), DisplayName("Ground clamp"), Browsable(true)]
        public bool GroundClamp { get; set; }

        public QuadraticLodBatch() : base()
        {
            // Defaults: keep half the triangles, clamp ground vertices, and write the result as
            // LOD 40.
            TriangleTarget = 50;
            GroundClamp = true;
            ToLOD = 40;
        }

        public override string ToString()
        {
            return "Create LOD (quadratic error)";
        }

        public void Register() { }

        public bool AllowMultipleInstances()
        {
            // Several instances may run in one batch, for example to create LODs at different
            // ToLOD values.
            return true;
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            QuadraticLODCreator creator = new QuadraticLODCreator();
            creator.TriangleTarget = TriangleTarget;
            creator.GroundClamp = GroundClamp;

            // The source is always the current highest LOD, so the result depends on which LODs
            // exist when this runs.
            int highestLOD = obj.GetHighestLOD();
            creator.GetLOD(obj, highestLOD, ToLOD);
        }
    }
}
