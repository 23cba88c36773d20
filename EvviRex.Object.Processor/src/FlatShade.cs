/*
 * Batch operator that flat-shades a model by calling FlatShade on each part as a MeshPart.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

public class FlatShade : BatchOperator
{
    public FlatShade()
        : base("Flat shade", false)
    {
    }

    public override void Perform(ObjectModel objectModel, Scenery scenery)
    {
        foreach (ModelPart p in objectModel.ModelPartList)
        {
            (p as MeshPart).FlatShade();
        }
    }
}
