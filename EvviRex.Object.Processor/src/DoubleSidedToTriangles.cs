/*
 * Turns double-sided materials into explicit geometry: each part with such a material gets flipped
 * copies of its faces, and the flag is then cleared.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
    public class DoubleSidedToTriangles : BatchOperator
    {
        public DoubleSidedToTriangles() : base("Replace double sided materials by triangles", false)
        {

        }

        public override void Perform(ObjectModel objectModel, Scenery scenery)
        {
            foreach (var part in objectModel.ModelPartList)
            {
                if (part.Material.DoubleSided)
                {
                    ((MeshPart)part).CopyAndFlipFaces();
                }
            }
            // If several parts share one material object, clearing the flag in the first loop
            // would leave later parts unflipped; the separate pass avoids that.
            foreach (var part in objectModel.ModelPartList)
            {
                if (part.Material.DoubleSided)
                {
                    part.Material.DoubleSided = false;
                }
            }
        }
    }
}
