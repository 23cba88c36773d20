/*
 * Batch operation that scales an object model by separate X, Y and Z factors, optionally scaling
 * LOD values as well. The factors start at 1, so an untouched operator leaves the model's size
 * unchanged, and Perform ignores the scenery argument.
 */
using EvviRex.Object.DataModel;
using System.ComponentModel;

namespace EvviRex.Object.Processor;

public class ScaleModel : BatchOperator
{
  public ScaleModel() : base("Scale object", false)
  {
    ScaleX = 1;
    ScaleY = 1;
    ScaleZ = 1;
    ScaleLOD = false;
  }
  
  [Description("X scale factor to apply")]
  [Browsable(true)]
  public double ScaleX { get; set; }
  
  [Description("Y scale factor to apply")]
  [Browsable(true)]
  public double ScaleY { get; set; }
  
  [Description("Z scale factor to apply")]
  [Browsable(true)]
  public double ScaleZ { get; set; }
  
  [Description("Scale LOD values as well")]
  [Browsable(true)]
  public bool ScaleLOD { get; set; }
      
  public override void Perform(ObjectModel objectModel, Scenery scenery)
  {
    objectModel.Scale(ScaleX, ScaleY, ScaleZ, ScaleLOD, true);
  }
}
