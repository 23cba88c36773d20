/*
 * Batch operation that smooth-shades every part of an object model, ignoring the scenery argument.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

public class SmoothShade : BatchOperator
{
  public SmoothShade() : base("Smooth shade", false)
  {
  }

  public override void Perform(ObjectModel objectModel, Scenery scenery)
  {
    foreach (ModelPart modelPart in objectModel.ModelPartList)
    {
      modelPart.SmoothShade();
    }
  }
}
