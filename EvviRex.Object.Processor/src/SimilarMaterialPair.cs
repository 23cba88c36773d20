/*
 * Holds two materials and sets a named property on both at once. The property is found by
 * reflection on the left material's type, the value is converted to that property's type, and an
 * unknown name changes nothing.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

public class SimilarMaterialPair
{
  public SimilarMaterialPair(Material left, Material right)
  {
    Left = left;
    Right = right;
  }

  public Material Left { get; }

  public Material Right { get; }
  
  public void SetProperty(string property, object value)
  {
    foreach (System.Reflection.PropertyInfo p in Left.GetType().GetProperties())
    {

      if (p.Name != property)
      {
        continue;
      }

      object v = Convert.ChangeType(value, p.PropertyType);

      p.SetValue(Left, v, null);
      p.SetValue(Right, v, null);
    }
  }
}
