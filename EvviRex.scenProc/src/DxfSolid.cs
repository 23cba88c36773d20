/*
 * Builds a PolygonFeature from a DXF SOLID's four corners, read from codes 10-13 and 20-23, then
 * optimizes it.
 */
using System;
using System.Collections.Generic;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;

namespace EvviRex.scenProc
{
  /// <summary>
  /// A DxF Solid
  /// </summary>
  public class DxfSolid : DxfFeature
  {
    /// <summary>
    /// Returns the geometries
    /// </summary>
    /// <param name="polylineAsPolygon"></param>
    /// <returns></returns>
    public override List<BaseFeature> GetGeometries(bool polylineAsPolygon)
    {
      List<BaseFeature> res = new List<BaseFeature>();

      feature = new PolygonFeature();
      res.Add(feature);

      feature.AddVertex(GetVertex(0));
      feature.AddVertex(GetVertex(1));
      // A DXF SOLID stores its third and fourth corners crosswise. Adding them as 3 then 2 walks
      // around the quad instead of crossing it.
      feature.AddVertex(GetVertex(3));
      feature.AddVertex(GetVertex(2));
      (feature as PolygonFeature).Optimize();
      AddCommonAttributes();

      return res;
    }

    /// <summary>
    /// Index 2 reads codes 12 and 22. The last match wins, and a missing code leaves that
    /// coordinate at 0.
    /// </summary>
    private Vector3d GetVertex(int index)
    {
      Vector3d res = new Vector3d();

      foreach (DxfCommand c in commands)
      {
        if (c.Id == 10 + index)
          res.x = Converter.ToDouble(c.Value);
        else if (c.Id == 20 + index)
          res.y = Converter.ToDouble(c.Value);
      }

      return res;
    }

  }
}
